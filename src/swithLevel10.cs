/*
 * Shows level10 at Start and draws a button that swaps which of the two objects is active.
 */
using UnityEngine;

public class swithLevel10 : MonoBehaviour {
	
	public GameObject level10;
	public GameObject level10_1;

	bool isLevel10_1Shown = false;

	// Use this for initialization
	void Start () {
		level10.SetActive(true);
		level10_1.SetActive(false);
	}

	void OnGUI() {
		if (GUI.Button(new Rect(Screen.width * 0.0f,Screen.height * .1f,
		                        Screen.width * .07f,Screen.height * .04f),"swithBack")) {

			// The flag records which object is visible; each press flips it and both SetActive
			// calls together.
			if (isLevel10_1Shown)
				{
						level10_1.SetActive (false);
						level10.SetActive (true);
						isLevel10_1Shown = false;
				}
			else
				{
					level10_1.SetActive (true);
					level10.SetActive (false);
					isLevel10_1Shown = true;
				}
		}
	}
}
