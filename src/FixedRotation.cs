/*
 * Holds this object's world rotation at the Euler angles in targetRotation by reapplying a cached
 * quaternion every frame, whatever its parent does.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour {

		private Quaternion _rotation;
		[SerializeField] private Vector3 targetRotation;


		// Update is called once per frame
		void Update () {
				transform.rotation = _rotation;
		}

		void Start()
		{
				setTargetRotation(targetRotation);
		}

		void setTargetRotation(Vector3 newRotation)
		{
				targetRotation = newRotation;
				_rotation = Quaternion.Euler(targetRotation);
		}
}
