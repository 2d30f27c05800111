using UnityEngine;

/// <summary>
/// Moves this object by the same local-position delta as followedTrans each frame, keeping their
/// initial offset.
/// </summary>
public class FollowTransformC : MonoBehaviour {

		public Transform followedTrans;
		Vector3 followedCurPos;


		// Use this for initialization
		void Awake () {
				// followedTrans must be assigned before Awake, otherwise this throws.
				followedCurPos = followedTrans.localPosition;
				Debug.Log("FOLLOWED " + followedCurPos);
		}

		// Update is called once per frame
		void Update () {
				Vector3 diff = followedTrans.localPosition - followedCurPos;
				followedCurPos = followedTrans.localPosition; 

				if (diff != Vector3.zero)
					Debug.Log(diff.y);
				transform.localPosition += diff;


		}
}
