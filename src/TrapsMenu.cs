/*
 * Holds trap action buttons behind a static instance that is set in Awake and cleared in
 * OnDestroy.
 */
using UnityEngine;

public class TrapsMenu : MonoBehaviour {	
	public static TrapsMenu runtime;
	public GameObject	reactivateBtn;
	public GameObject	repairBtn;
	public GameObject	chooseKickBtn;
	public GameObject	sellBtn;
	public GameObject[] upgradeBtns;	
	
	void Awake() {
		runtime = this;
	}

	void OnDestroy() {
		runtime = null;
	}
}
