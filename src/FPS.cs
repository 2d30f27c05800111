/*
 * Shows frames per second, computed as 1 / Time.deltaTime, in a GUI box.
 */
using UnityEngine;

public class FPS : MonoBehaviour {


	void OnGUI () {
		GUI.Box (new Rect (Screen.width * 0.1f, Screen.height*0.5f, Screen.width*0.1f, Screen.height*0.1f), (1 / Time.deltaTime).ToString());
	}
}
