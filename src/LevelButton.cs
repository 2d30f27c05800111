/*
 * Runs one level button on the level-select map. It loads static info for the three modes and
 * shows star sprites and mode chips from the runtime level record. It also shows or animates the
 * waypoint dots that lead to the button. Awake gathers the child TweenScale dots sorted by name.
 * Start either hides them and plays the opening animation or shows them based on whether the level
 * is open. In the animation, each tween's finish callback calls playNextDotAnim to enable the next
 * dot. After the last dot it tells LevelSelectWindow the animation is done, or it shows the
 * first-session marker.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelButton : MonoBehaviour {
	public List<UISprite> sprite_stars;
	public UILabel lbl_LevelNum;
	public UISprite[] Modes;
	public int levelNum = 0;
	private LevelInfo _levelInfo;
	public List<StaticLevelInfo> staticLevelInfo;
	private int _stars;
	
	public List<TweenScale> waypointsToLevel;
	public bool isOpened = false;
	
	/// <summary>
	/// Read from the runtime levels by levelNum on first access, then cached.
	/// </summary>
	public LevelInfo levelInfo {
		get {
			if (_levelInfo == null) {
				_levelInfo = RuntimeGDK.runtime.levels[levelNum];
			}
			return _levelInfo;
		}
	}

	/// <summary>
	/// The first value sprites get the filled name and the rest get the empty one. With 2 and three
	/// sprites, sprites 0 and 1 are filled and 2 is empty; a negative value empties them all.
	/// </summary>
	public int stars
	{
		get
		{
			return _stars;
		}
		set
		{
			_stars = value;
			for (int i = 0; i < _stars && i < sprite_stars.Count; i++)
			{
				sprite_stars[i].spriteName = "star_level_2_2";
				sprite_stars[i].gameObject.transform.localScale = new Vector3(42,42,1);
			}
			for (int i = Mathf.Max(_stars, 0); i < sprite_stars.Count; i++)
			{
				sprite_stars[i].spriteName = "star_level_1_2";
				sprite_stars[i].gameObject.transform.localScale = new Vector3(42,42,1);
			}

			
		}
	}
	
	void Awake() {
		lbl_LevelNum.text = levelNum.ToString();

		// One entry per mode, in Normal, OneLife, Unique order; an entry is null if the keeper has
		// no record for that level and mode.
		staticLevelInfo = new List<StaticLevelInfo>();
		staticLevelInfo.Add(
			Common.getLevelsInfoKeeper(false).levels
				.FirstOrDefault(
				a => a.levelNum == levelNum && a.mode == LevelModeType.Normal
				)
			);
		staticLevelInfo.Add(
			Common.getLevelsInfoKeeper(false).levels
				.FirstOrDefault(
				a => a.levelNum == levelNum && a.mode == LevelModeType.OneLife
				)
			);
		staticLevelInfo.Add(
			Common.getLevelsInfoKeeper(false).levels
				.FirstOrDefault(
				a => a.levelNum == levelNum && a.mode == LevelModeType.Unique
				)
			);
		
		waypointsToLevel = GetComponentsInChildren<TweenScale>(true).ToList();
		
		// Sorted by object name so the dots animate in name order.
		waypointsToLevel = waypointsToLevel.OrderBy(
			a => a.gameObject.name
			).ToList();
	}
	
	/// <summary>
	/// Modes index 0 is Normal, 1 is OneLife and 2 is Unique. The level chip reaches the top tier
	/// only when every mode is complete and the level has 3 gained stars.
	/// </summary>
	private void InitializeModes() {
		Modes [1].spriteName = levelInfo.getIsModeCompleted (LevelModeType.OneLife) ? "chip_mode_1" : "chip_mode_1_lock";
		Modes [2].spriteName = levelInfo.getIsModeCompleted (LevelModeType.Unique) ? "chip_mode_2" : "chip_mode_2_lock";
		if (levelInfo.getIsModeCompleted(LevelModeType.Normal)) {
			Modes[0].spriteName = (levelInfo.getIsModeCompleted(LevelModeType.Unique) 
					&& levelInfo.getIsModeCompleted(LevelModeType.OneLife)
					&& RuntimeGDK.runtime.levels[levelNum].gainedStars == 3) ? "chip_level_3" : "chip_level_2";
		} else {
			Modes[0].spriteName = "chip_level_1";
		}
	}
	
	void Start() {
		if (RuntimeGDK.runtime.isMustShowFirstSessionAnim) {
			waypointsToLevel.ForEach(a => a.gameObject.SetActive(false));
			playOpenAnim();
		} else {
			// Dots are shown for an opened level, except for the newly opened level that is about
			// to be played.
			bool isWaypointsEnabled = isOpened && (!RuntimeGDK.runtime.isNewLevelOpened || (RuntimeGDK.runtime.levelToPlay.num != levelNum));
			
			waypointsToLevel.ForEach(a => a.gameObject.SetActive(isWaypointsEnabled));
		}
		
		lbl_LevelNum.gameObject.SetActive((RuntimeGDK.runtime.levelToPlay.num >= levelNum));

		if (RuntimeGDK.runtime.isFromLevel) {
			CheckInfoMessage();
		}

		// The button stays visible if Normal mode is complete or the level is flagged as open.
		if (levelInfo.getIsModeCompleted(LevelModeType.Normal) == false &&  isOpened == false) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);		
		}

		InitializeModes ();
	}
	
	void OnClick() {
		SoundConstructor.runtime.SoundPlay("FlagButton");
		LevelSelectWindow.runtime.handleButtonLevelClicked(this);
	}
	
	public void playPassedAnim() {
	}
	public void passedAnimFinished(GameObject flag) {
	}
	
	/// <summary>
	/// Each tween grows from zero to the current scale; dots with a LevelAndAnimDependentObject
	/// finish almost at once. Tweens start disabled, and each one names playNextDotAnim as its
	/// finish callback, so each finished dot starts the next.
	/// </summary>
	public void playOpenAnim() {
		foreach (TweenScale waypoint in waypointsToLevel) {
			waypoint.GetComponent<UISprite>().MakePixelPerfect();
			waypoint.to = waypoint.transform.localScale;
			waypoint.from = Vector3.zero;
			if (waypoint.gameObject.GetComponent<LevelAndAnimDependentObject>() != null)
			{
				waypoint.duration = 0.0001f;
			}
			else
			{
				waypoint.duration = 0.2f;
			}
			waypoint.method = UITweener.Method.EaseIn;
			waypoint.eventReceiver = gameObject;
			waypoint.callWhenFinished = "playNextDotAnim";
			waypoint.enabled = false;
		}
		
		// Starts at -1 so the first call moves to index 0.
		curDotNum = -1;
		playNextDotAnim();
	}
	
	private int curDotNum;
	
	private void playNextDotAnim() {
		curDotNum++;
		
		if (curDotNum < waypointsToLevel.Count) {
			waypointsToLevel[curDotNum].enabled = true;
			waypointsToLevel[curDotNum].gameObject.SetActive(true);
			LevelAndAnimDependentObject obj = waypointsToLevel[curDotNum].gameObject.GetComponent<LevelAndAnimDependentObject>();
			if (obj != null)
			{
				obj.firstState.SetActive(false);
			}
		} else if (!RuntimeGDK.runtime.isMustShowFirstSessionAnim) {
			playFlagAnim();
		} else {
			transform.FindChild("firstSession").gameObject.SetActive(true);
			LevelSelectWindow.runtime.centerOnCurLevelButton(1);
		}
	}
	
	private void playFlagAnim() {
		// No flag animation plays; the finish handler is called directly.
		flagAnimFinished(null);
	}
	
	public void flagAnimFinished(GameObject flag) {
		LevelSelectWindow.runtime.openingAnimFinished();
	}
	
	/// <summary>
	/// Parses strings of the form prefix_number, so "level_12" gives 12. A string without exactly
	/// one underscore, or with a non-number after it, logs a warning and returns -1.
	/// </summary>
	public static int getLevelNumByString(string str) {
		int intValue = int.MinValue;
		List<string> subStrings = str.Split(new char[]{ '_' }).ToList();
		
		if (subStrings.Count != 2 || !int.TryParse (subStrings [1], out intValue)) {
			Debug.LogWarning (string.Format ("LevelButton::getLevelNumByString: wrong string '{0}'", str));
			return -1;
		}
		
		return intValue;
	}

	public void CheckInfoMessage(bool flag = true)
	{
		// Only level 1 toggles the mode tutorial, never during the first-session animation, and
		// only while OneLife or Unique is incomplete.
		if (levelNum != 1 || RuntimeGDK.runtime.isMustShowFirstSessionAnim) return;

		if (!(levelInfo.getIsModeCompleted(LevelModeType.OneLife) &&
		      levelInfo.getIsModeCompleted(LevelModeType.Unique)))
		{
			transform.FindChild("_modeTutor").gameObject.SetActive(flag);
		}
	}
}
