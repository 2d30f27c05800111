/*
 * Destroys its GameObject immediately when no AudioSource exists, or as soon as that source stops
 * playing.
 */
using UnityEngine;

public class DestroyAfterPlaying : BaseObject {

	AudioSource source;

	void Awake() {
		source = GetComponent<AudioSource>();
		if (source == null)
		{
			DestroyImmediate(gameObject);
		}
	}

	void Update () 
	{
		if (!source.isPlaying)
			DestroyImmediate(gameObject);
	}
}
