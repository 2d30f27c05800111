/*
 * Draws three immediate-mode buttons that load the scenes named 1, 2 and 3.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	
	void Start () {
	}
	
	void OnGUI(){
		// Positions and sizes scale from a 960×640 layout, so at 1920 wide a 100 px button becomes
		// 200 px.
		if (GUI.Button(new Rect(Screen.width / 2 - 150 * Screen.width / 960, Screen.height / 2, 100*Screen.width/960, 50*Screen.height/640), "Level 1"))
			Application.LoadLevel("1");
		if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 2, 100*Screen.width/960, 50*Screen.height/640), "Level 2"))
			Application.LoadLevel("2");
		if (GUI.Button(new Rect(Screen.width / 2 + 150 * Screen.width / 960, Screen.height / 2, 100*Screen.width/960, 50*Screen.height/640), "Level 3"))
			Application.LoadLevel("3");
	}
}
