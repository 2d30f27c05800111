/*
 * Passes an animation-end event to callback_animEnded with the parent object.
 */
using UnityEngine;

public class StandardAnim : MonoBehaviour {
	public UISprite sprite_flag;
	public Delegate_ValueChanged<GameObject> callback_animEnded;
	
	public void animEnded () {
		Debug.Log("StandardAnim::animEnded()");
		if (callback_animEnded != null)
		{
			callback_animEnded (transform.parent.gameObject);
		}
	}
	
	
}
