using UnityEngine;

public class DestroyOnAnimEnd : MonoBehaviour {
	
	public Animation Anim;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Anim must be assigned and playing by the first Update. Otherwise the object is destroyed
		// at once.
		if (Anim.isPlaying == false)
		{
			Destroy(this.gameObject);
		}
	}
}
