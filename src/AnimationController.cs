/*
 * Plays named clips on the first Animation found on this object or its children, rewinding each to
 * time zero; a repeat of the current clip is skipped unless isRestart is set.
 */
using System;
using UnityEngine;

public class AnimationController : BaseObject
{
	private Animation anim;  
	public Animation Anim
	{ 
		get { return anim; }
	}
		
	private string currentAnimName = String.Empty;

	#region Events

	public void Awake()
	{
		anim = GetComponentInChildren<Animation>();
	}

	public void PlayAnimation(string animName, bool isRestart = false)
	{
		GetComponent<MovingTurret>().HideSwordEffect();
		// An unknown clip name is still stored as current, so asking for it again returns early.
		if ((!isRestart && currentAnimName == animName) || anim[animName] == null)
		{
			currentAnimName = animName;
			return;
		}
		currentAnimName = animName;
		anim[animName].time = 0;
		anim.Play(animName);
	}

	public void PlayAnimation(string animName, float speed, bool isRestart = false)
	{
		if ((!isRestart && currentAnimName == animName) || anim[animName] == null)
		{
			currentAnimName = animName;
			return;
		}
		currentAnimName = animName;
		anim[animName].speed = speed;
		anim[animName].time = 0;
		anim.Play(animName);
	}

	#endregion Events

}
