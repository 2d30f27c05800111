/*
 * Draws a debug overlay only while RuntimeGDK.IsDebugView is set. A frame-rate button shows or
 * hides cheat buttons that add lives or gold or win the level with 1 to 3 stars. All the work
 * happens in OnGUI, which changes the shared button style and restores it on each call.
 */
using UnityEngine;

public class GameDebug : MonoBehaviour {
	bool isShowDebug = false;
	bool isShowingDebugGUI = false;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnGUI()
	{
		if (!RuntimeGDK.IsDebugView) 
			return;

		int countButton = 9;
		// Sizes buttons so nine double-height ones fit in 70% of the screen: at 640 px high, 448 /
		// 9 / 2 ≈ 24.9 rounds to 25, then the next line caps it at 35.
		int buttonSize = (int)((Screen.height * .7f) / countButton / 2 + 0.5f);
		buttonSize = Mathf.Min (buttonSize, 35);
		int heightButton = buttonSize * 2;

		int fontSizeOld = GUI.skin.button.fontSize;
		FontStyle fontStyleOld = GUI.skin.button.fontStyle;
		GUI.skin.button.fontSize = buttonSize;
		GUI.skin.button.fontStyle = FontStyle.Bold;

		GUILayout.Space (Screen.height * .2f);
		// The label is the smoothed frames per second, and pressing it flips the cheat panel.
		if (GUILayout.Button ((1f/Time.smoothDeltaTime).ToString ("F2"), GUILayout.Height (heightButton / 2)))
			isShowingDebugGUI = !isShowingDebugGUI;

		bool isButtonPress = false;
		bool wasButtonPress = false;
		if (isShowingDebugGUI) {
			if (GUILayout.Button ("Add 5 lives", GUILayout.Height (heightButton))) {
				TempLevelController.runtime.lives += 5;
				GameWindow.runtime.lives_lbl.text = TempLevelController.runtime.lives.ToString ();
			}
			if (GUILayout.Button ("Add 100 gold", GUILayout.Height (heightButton))) {
				TempLevelController.runtime.Money += 100;
				GameWindow.runtime.money_lbl.text = TempLevelController.runtime.Money.ToString ();
			}

			if (GUILayout.Button ("Win 1 star", GUILayout.Height (heightButton))) {
				GameWindow.runtime.WinGame (1);
			}

			if (GUILayout.Button ("Win 2 star", GUILayout.Height (heightButton))) {
				GameWindow.runtime.WinGame (2);
			}

			if (GUILayout.Button ("Win 3 star", GUILayout.Height (heightButton))) {
				GameWindow.runtime.WinGame (3);
			}
		}
		// Restores the saved style, because GUI.skin is shared with all other OnGUI drawing.
		GUI.skin.button.fontSize = fontSizeOld;
		GUI.skin.button.fontStyle = fontStyleOld;
	}
}
