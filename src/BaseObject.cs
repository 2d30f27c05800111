/*
 * Caches the object's transform, game object and legacy component shortcuts in Awake, in private
 * fields that hide the inherited properties.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
	/*cached transforms*/
	private Transform transform;
	private GameObject gameObject;
	private Animation animation;
	private Rigidbody rigidbody;
	private Collider collider;
	private Renderer renderer;

	void Awake()
	{
		transform = base.transform;
		gameObject = base.gameObject;
		animation = base.animation;
		rigidbody = base.rigidbody;
		collider = base.collider;
		renderer = base.renderer;
	}
}
