/*
 * At Start, sets the playback speed of one clip: the Animation's default clip or, for heroes, the
 * clip named after the parent plus "_run".
 */
using UnityEngine;

public class SlowAnimation : BaseObject {
	public float speed;
	private AnimationClip anim;

	public bool isHero;
	
	void Start () 
	{
		if (!isHero)
			anim = gameObject.GetComponent<Animation>().animation.clip;
		else anim = gameObject.GetComponent<Animation>().animation.GetClip(transform.parent.name.ToString() + "_run");
		if (anim != null) animation[anim.name.ToString()].speed = speed;
	}
	
	void Update () {
	
	}
}
