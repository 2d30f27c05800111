/*
 * Plays the named clip and keeps advancing it by hand while the time scale is zero.
 */
using UnityEngine;

public class Animator : MonoBehaviour {
		
	public string animationName;
	
	void Start () {
		animation.clip = animation.GetClip(animationName);
		animation.Play();
	}
	
	void Update () {
		if (Time.timeScale == 0)
		{
			animation[animationName].time += Time.fixedDeltaTime;
			animation.Sample();
		}
	}
}
