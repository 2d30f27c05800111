/*
 * Exposes its trap buttons through a static instance set in Awake.
 */
using UnityEngine;

public class PlatformMenu : MonoBehaviour {
	public static PlatformMenu runtime;

	public GameObject[] trapBtns;
	
	void Awake() {
		runtime = this;
	}
}
