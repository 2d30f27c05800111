/*
 * A touchable base that accepts every touch phase by default and exposes a serialized target
 * Transform.
 */
using UnityEngine;

public class TouchableObject : BaseObject , ITouchableObject 
{
	[SerializeField]
	private Transform _target;
	
	public virtual bool handleTouch(TouchPhase touchPhase)
	{
		return true;
	}

	public Transform target
	{
		get	{ return _target; }
	}

	public TouchableObjectType touchObjectType { get; protected set; }
}
