/*
 * Contract for objects that handle touch phases and expose their transform and kind.
 */
using UnityEngine;

public interface ITouchableObject
{
	bool handleTouch(TouchPhase touchPhase);

	Transform target {get;}
	TouchableObjectType touchObjectType {get;}
}
