/*
 * Shows the object only while the level to play is within minLevel..maxLevel, and optionally for
 * the next level during the new-level animation.
 */
using UnityEngine;

public class LevelDependentObject : MonoBehaviour {
	public int minLevel;
	public int maxLevel;
	public bool showDuringNewLevelAnim;
	// Use this for initialization
	void Start () {
		gameObject.SetActive (RuntimeGDK.runtime.levelToPlay.num == Mathf.Clamp(RuntimeGDK.runtime.levelToPlay.num, minLevel, maxLevel));
		
		if (showDuringNewLevelAnim && RuntimeGDK.runtime.isNewLevelOpened && ((RuntimeGDK.runtime.levelToPlay.num) == (maxLevel + 1))) {
			gameObject.SetActive (true);
		}
	}
}
