/*
 * Lets animation events switch this object on or off, and while pauseAnimeEnable is set, advances
 * the default clip's time by hand each frame.
 */
using UnityEngine;

public class AnimationEffectController:MonoBehaviour
{
	public bool pauseAnimeEnable;
		
	public void SetActiveTrue()
	{
		gameObject.SetActive(true);
	}

	public void SetActiveFalse()
	{
		gameObject.SetActive(false);                       
	}

	void Update()
	{
		if (!pauseAnimeEnable) 
		{
			return;
		}
		animation[animation.clip.name].time += Time.fixedDeltaTime;
	}
}
