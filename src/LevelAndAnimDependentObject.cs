/*
 * Holds two state objects; LevelButton hides firstState when its dot appears.
 */
using UnityEngine;

public class LevelAndAnimDependentObject : MonoBehaviour {
	public GameObject firstState;
	public GameObject secondState;
}
