/*
 * Drives the level-start window: it reads the level button picked in LevelSelectWindow, shows that
 * level's stars, mode completion icons, lives, waves and rewards, and starts the level in the
 * chosen mode. Awake records the original colors of the start-button widgets, so
 * ViewLockObjectActive can later gray them out and restore them. OnEnable fills the window each
 * time it opens and picks a default mode, and the mode buttons call the btn_ handlers. Each
 * handler updates selectedMode, and handleSelection then redraws the per-mode labels from the
 * static level data and the player's progress in RuntimeGDK.runtime.levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WindowStartLevel : MonoBehaviour
{  
    #region Variables ----------------
    #region singleton
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no window instance exists.
    /// </summary>
    public static WindowStartLevel runtime;
    #endregion

	/// <summary>
	/// Chosen mode; handleSelection casts it to int and uses it as an index from 0 to 2 into
	/// modeButtonsSelectionObjects and Buttons.
	/// </summary>
	public LevelModeType selectedMode;
	public UILabel lbl_caption;
	public UILabel lbl_levelName;
	public UILabel lbl_levelDescription;
	public UILabel lbl_lives;
	public UILabel lbl_waves;
	public UILabel lbl_rewardStars;
	public UISprite rewardItem1;
	public UISprite rewardItem2;
	public List<GameObject> modeButtonsSelectionObjects;
	public List<UISprite> sprites_stars;
	public UISprite ico_OneLife;
	public UISprite ico_Unique;
	public GameObject lockStartLabel;
	public GameObject lockStartButton;
	public UIWidget[] grayLockWidgets;
	
	/// <summary>
	/// modeCompletes and lockModes are indexed 0 to 2 and paired by OnEnable: element 0 for the
	/// first mode, 1 for the one-wave icon, 2 for the one-life icon.
	/// </summary>
	public UISprite[] modeCompletes;
	public GameObject[] lockModes;
	
	public UIButtonTween[] Buttons;
	
	//Private vars
	private System.Collections.Generic.Dictionary<UIWidget, Color> lockStartButtonsWidgets = new System.Collections.Generic.Dictionary<UIWidget, Color>();
	/// <summary>
	/// Copied from LevelSelectWindow.runtime in OnEnable; every method below reads its levelNum and
	/// levelInfo.
	/// </summary>
	private LevelButton selectedLevelButton;
	#endregion

	#region unity events
	void Awake()
	{
		runtime = this;
	    RuntimeGDK.runtime.isNewLevelOpened = false;

		// Each widget's color is stored before anything is grayed, so ViewLockObjectActive(false)
		// can restore it; Dictionary.Add throws if a widget in grayLockWidgets is also a child of
		// lockStartButton.
		List<UIWidget> widgets = lockStartButton.GetComponentsInChildren<UIWidget>(true).ToList();
		foreach (UIWidget widget in widgets)
		{
			lockStartButtonsWidgets.Add(widget, widget.color);
		}

		for (int i = 0; i < grayLockWidgets.Length; i++)
		{
			if(grayLockWidgets[i] != null)
				lockStartButtonsWidgets.Add(grayLockWidgets[i], grayLockWidgets[i].color);
		}
		lockStartLabel.SetActive(false);
		ViewLockObjectActive(false);
	}

    /// <summary>
    /// Returns an empty string when no Localization instance exists or the key is null or empty,
    /// and otherwise returns the localized text.
    /// </summary>
    static string GetStringByKey(string key)
	{
		if (Localization.instance == null)
			return string.Empty;
		var loc = Localization.instance;

		string text = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
		
		return text;
	}

	// Use this for initialization
	void OnEnable()
	{
    	selectedLevelButton = LevelSelectWindow.runtime.selectedLevelButton;
    	// Stops without touching the UI if there is no selected button or no saved progress for
    	// that level, since later steps index RuntimeGDK.runtime.levels by levelNum.
    	if (selectedLevelButton == null || RuntimeGDK.runtime == null || RuntimeGDK.runtime.levels == null || !RuntimeGDK.runtime.levels.ContainsKey(selectedLevelButton.levelNum))
    		return;

    	// Resetting to Normal before handleSelection means the window always first draws Normal
    	// data, and it clears any lock state left from the last time the window was open.
    	selectedMode = LevelModeType.Normal;
    	ViewLockObjectActive(false);
    	lockStartLabel.SetActive(false);
    	ico_OneLife.spriteName = "onelife_achievement";
    	ico_Unique.spriteName = "skull_achievement";
    	handleSelection();
    	lbl_caption.text = string.Format("{0} {1} ", GetStringByKey("level"), selectedLevelButton.levelNum.ToString());
    	
    	// Name keys are zero-based while level numbers start at 1, so level 5 reads "nameLev_4".
    	lbl_levelName.GetComponent<UILocalize>().key = "nameLev_" + (selectedLevelButton.levelNum - 1).ToString();
    	lbl_levelName.GetComponent<UILocalize>().Localize();
    	// If localization produced no text, a marked fallback that includes the level number is
    	// shown instead.
    	if(lbl_levelName.text.Length == 0)
    		lbl_levelName.text = string.Format("#undef Level {0} name", selectedLevelButton.levelNum);
    	if(lbl_levelDescription.text.Length == 0)
    		lbl_levelDescription.text = string.Format("#undef Level {0} description\nLorem ipsum dolor sit amet, consectetur adipisicing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.", LevelSelectWindow.runtime.selectedLevelButton.levelNum);
    	
    	var stars = selectedLevelButton.levelInfo.gainedStars;
    	// Shows one sprite per gained star: with 2 stars, sprites 0 and 1 are active (1 <= 2 and 2
    	// <= 2) and sprite 2 is hidden (3 <= 2 is false).
    	for (var i = 0; i < 3; i++) {
    		sprites_stars[i].gameObject.SetActive(i + 1 <= stars);
    	}
	
    	modeCompletes[0].gameObject.SetActive(stars > 0);
    	lockModes[0].SetActive(stars == 0);

   		// When one-life is completed, both extra-mode icons are shown as complete; otherwise each
   		// icon follows its own completion check below.
   		if(selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.OneLife)){
    		modeCompletes[1].gameObject.SetActive(true);
    		lockModes[1].SetActive(false);
    		modeCompletes[2].gameObject.SetActive(true);
    		lockModes[2].SetActive(false);
    		
    		modeCompletes[1].spriteName = selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Unique) ? "ico_onewave_mode_open" : "ico_onewave_mode_lock";
    		modeCompletes[2].spriteName = selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.OneLife) ? "ico_onelife_mode_open" : "ico_onelife_mode_lock"; 
    	} else {
    		if(selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Normal)){
    			modeCompletes[1].gameObject.SetActive(true);
    			lockModes[1].SetActive(false);
    		} else {
    			modeCompletes[1].gameObject.SetActive(false);
    			lockModes[1].SetActive(true);
    		}
    		if(selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Unique)){
    			modeCompletes[2].gameObject.SetActive(true);
	    		lockModes[2].SetActive(false);
	    	} else {
	    		modeCompletes[2].gameObject.SetActive(false);
	    		lockModes[2].SetActive(true);
	    	}
    		
	    	modeCompletes[1].spriteName = selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Unique)	   ? "ico_onewave_mode_open" : "ico_onewave_mode_lock";
	    	modeCompletes[2].spriteName = selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.OneLife)  ? "ico_onelife_mode_open" : "ico_onelife_mode_lock"; 
    	}
    	
	    // Chooses the default tab by taking the first uncompleted mode in the order Normal,
	    // Unique, OneLife; if all three are completed, Normal stays selected. When Normal is
	    // uncompleted, btn_NormalModeClicked returns at once because selectedMode is already
	    // Normal.
	    if (!selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Normal)) {
        	Buttons[0].Play(true);
        	btn_NormalModeClicked();
    	} else if (selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Normal) && !selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Unique)) {
    		btn_UniqueModeClicked();
    		Buttons[2].Play(true);
    	} else if (selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Normal) && selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.Unique) && !selectedLevelButton.levelInfo.getIsModeCompleted(LevelModeType.OneLife)) {
    		btn_OneLifeModeClicked();
    		Buttons[1].Play(true);
    	}
    	
    	// For level number 26, the start widgets are grayed, the achievement icons switch to their
    	// gray sprites, and the description shows the "soon" text; every btn_ handler also returns
    	// early for this level.
    	if (LevelSelectWindow.runtime.selectedLevelButton.levelNum == 26)
        {
            ViewLockObjectActive(true);
            ico_OneLife.spriteName = "onelife_achievement_gray";
            ico_Unique.spriteName = "skull_achievement_gray";
	    	lbl_levelDescription.GetComponent<UILocalize>().key = "soon";
	    	lbl_levelDescription.text = Localization.instance.Get("soon");
	    }
	}
	#endregion

	#region methods
	/// <summary>
	/// Redraws everything that depends on selectedMode: it marks the selected button, plays the
	/// other buttons' tweens backwards, sets the description key, and fills lives, waves, gold and
	/// item rewards from the static info for this level and mode.
	/// </summary>
	void handleSelection()
	{
		for (int j = 0; j < 3; j++)
		{
    		modeButtonsSelectionObjects[j].SetActive(j == (int)selectedMode);
    		if (j != (int) selectedMode) {
    			Buttons[j].Play(false);
    		}
		}

		if (selectedMode == LevelModeType.Normal) {
        lbl_levelDescription.getLocalize(true).key = "levelDescription_Normal";
        lbl_levelDescription.getLocalize(true).Localize();
		} else if (selectedMode == LevelModeType.OneLife) {
        lbl_levelDescription.getLocalize(true).key = "levelDescription_OneLife";
        lbl_levelDescription.getLocalize(true).Localize();
		} else if (selectedMode == LevelModeType.Unique) {
        lbl_levelDescription.getLocalize(true).key = "levelDescription_Unique";
        lbl_levelDescription.getLocalize(true).Localize();
		}

		var levelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(selectedLevelButton.levelNum, selectedMode);
		lbl_lives.text = levelInfo.lives.ToString();
		lbl_waves.text = levelInfo.waves.Count.ToString();
		lbl_rewardStars.text = getCurGoldReward().ToString();
		var itemIds = getCurItemIdsReward();
		// Up to two reward items are shown; a third id, if present, gets no sprite.
		rewardItem1.gameObject.SetActive(itemIds.Count > 0);
		rewardItem2.gameObject.SetActive(itemIds.Count > 1);
		if (itemIds.Count > 0) {
			rewardItem1.spriteName = "Item_" + itemIds[0];
		}
		if (itemIds.Count > 1) {
			rewardItem2.spriteName = "Item_" + itemIds[1];
		}
	}
	
    /// <summary>
    /// Returns the gold still left to earn from the first reward for this mode. For example, a
    /// first reward of 100 with 30 already gained gives 70, and 120 gained gives 0. Mathf.Max
    /// guards the difference against going below zero.
    /// </summary>
    int getCurGoldReward()
    {
        int gold = 0;
        var levelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(selectedLevelButton.levelNum, selectedMode);
        LevelInfo curGainedLevelInfo = RuntimeGDK.runtime.levels[selectedLevelButton.levelNum];
        int curGold = curGainedLevelInfo.getGainedGold(selectedMode);
        if (curGold < levelInfo.firstReward.gold) {
            gold = Mathf.Max(0, levelInfo.firstReward.gold - curGold);
        }
        return gold;
    }
    
    /// <summary>
    /// True while the first item reward for this mode is still unclaimed, or once the first
    /// reward's gold is fully gained and the second reward lists items.
    /// </summary>
    bool getIsItemRewardPresented()
	{
        var levelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(selectedLevelButton.levelNum, selectedMode);
        LevelInfo curGainedLevelInfo = RuntimeGDK.runtime.levels[selectedLevelButton.levelNum];
        int curGold = curGainedLevelInfo.getGainedGold(selectedMode);
		if(!curGainedLevelInfo.getIsFirstItemRewardGained(selectedMode))
		{//first reward
			return true;
		} else if (curGold >= levelInfo.firstReward.gold && levelInfo.secondReward.itemsRewards.Count > 0)
		{//second reward
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Follows the same rule: it lists every first-reward item until that reward is claimed, and
	/// after that lists the single second-reward item once the first reward's gold is fully earned.
	/// </summary>
	List<int> getCurItemIdsReward()
    {
        List<int> itemIds = new List<int>();
        var levelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(selectedLevelButton.levelNum, selectedMode);
        LevelInfo curGainedLevelInfo = RuntimeGDK.runtime.levels[selectedLevelButton.levelNum];
        int curGold = curGainedLevelInfo.getGainedGold(levelInfo.mode);
        if (!curGainedLevelInfo.getIsFirstItemRewardGained(levelInfo.mode))
        {//first reward
            foreach (ItemLevelReward itemReward in levelInfo.firstReward.itemsRewards)
            {
                itemIds.Add(itemReward.itemId);
            }
        }
        else if (curGold >= levelInfo.firstReward.gold)
        {//second reward
            itemIds.Add(levelInfo.secondReward.getRewardItemId());
        }

        // An id of -1 means no item, so it is dropped; this can leave the list empty and hide both
        // reward sprites.
        itemIds.RemoveAll(a => a == -1);
        return itemIds;
    }
    
    /// <summary>
    /// Passing true paints every recorded widget gray, and passing false restores the color saved
    /// in Awake.
    /// </summary>
    void ViewLockObjectActive(bool isLock)
    {
    	foreach (var item in lockStartButtonsWidgets)
    	{
    		item.Key.color = isLock ? Color.gray : item.Value;
    	}
    }
    
	/// <summary>
	/// Normal mode is never locked, so choosing it always clears the lock label and gray state.
	/// </summary>
	void btn_NormalModeClicked()
	{
		if (LevelSelectWindow.runtime.selectedLevelButton.levelNum == 26)
			return;
			
		if(selectedMode == LevelModeType.Normal)
			return;
		lbl_levelDescription.gameObject.SetActive(true);
		lockStartLabel.SetActive(false);
		ViewLockObjectActive(false);
		
		selectedMode = LevelModeType.Normal;
		handleSelection();
	}

	/// <summary>
	/// The final lock decision depends on the second static level entry existing and on Unique
	/// being completed; if either fails, the lock label is shown, the description is hidden, and
	/// the start widgets are grayed.
	/// </summary>
	void btn_OneLifeModeClicked()
	{
		if (LevelSelectWindow.runtime.selectedLevelButton.levelNum == 26)
			return;

		if(selectedMode == LevelModeType.OneLife)
			return;

		if(RuntimeGDK.runtime.levels[selectedLevelButton.levelNum].getIsModeCompleted(LevelModeType.OneLife))
		{
			lockStartLabel.SetActive(false);
			lbl_levelDescription.gameObject.SetActive(true);
			ViewLockObjectActive(false);
		}		
		if(selectedLevelButton.staticLevelInfo[1] == null || !RuntimeGDK.runtime.levels[selectedLevelButton.levelNum].getIsModeCompleted(LevelModeType.Unique))
		{
			lockStartLabel.SetActive(true);
			lbl_levelDescription.gameObject.SetActive(false);
			ViewLockObjectActive(true);
		}		
		else 
		{
			lockStartLabel.SetActive(false);
			lbl_levelDescription.gameObject.SetActive(true);
			ViewLockObjectActive(false);
		}
		selectedMode = LevelModeType.OneLife;
    	handleSelection();
	}
	/// <summary>
	/// Works like the one-life handler, except the unlock condition is that the second static level
	/// entry exists and Normal is completed.
	/// </summary>
	void btn_UniqueModeClicked()
	{
		if (LevelSelectWindow.runtime.selectedLevelButton.levelNum == 26)
			return;
			
		if(selectedMode == LevelModeType.Unique)
			return;
		if(RuntimeGDK.runtime.levels[selectedLevelButton.levelNum].getIsModeCompleted(LevelModeType.Unique))
		{
			lockStartLabel.SetActive(false);
			lbl_levelDescription.gameObject.SetActive(true);
			ViewLockObjectActive(false);
		}
		if(selectedLevelButton.staticLevelInfo[1] == null || !RuntimeGDK.runtime.levels[selectedLevelButton.levelNum].getIsModeCompleted(LevelModeType.Normal))
		{
			lockStartLabel.SetActive(true);
			lbl_levelDescription.gameObject.SetActive(false);
			ViewLockObjectActive(true);
		} else {
			lockStartLabel.SetActive(false);
			lbl_levelDescription.gameObject.SetActive(true);
			ViewLockObjectActive(false);
		}
		selectedMode = LevelModeType.Unique;
    	handleSelection();
	}
	
	/// <summary>
	/// The start is blocked while lockStartLabel is active, so the locked state set by the mode
	/// handlers is what stops a locked mode from starting.
	/// </summary>
	void btn_StartClicked()
	{
		if (LevelSelectWindow.runtime.selectedLevelButton.levelNum == 26)
			return;

		if(lockStartLabel.activeSelf)
			return;
		// The chosen mode is saved in the shared levels-info keeper before loading, so the loaded
		// level can read it.
		Common.getLevelsInfoKeeper(false).selectedLevelModType = selectedMode;
			
		openLevel(selectedLevelButton.levelNum);
	}

    /// <summary>
    /// Marks that the level was entered from the menu, stores the level number globally, and loads
    /// the scene named by that number, e.g. level 7 loads "7".
    /// </summary>
    public void openLevel(int levelNum)
    {
        GlobalDataKeeper.isFromMenu = true;
        GlobalDataKeeper.currentLevelNum = levelNum;
		AnimatedPreloader.LoadLevelWithCartboost(GlobalDataKeeper.currentLevelNum.ToString());
    }

    void btn_CloseClicked()
	{
		GameMenuController.runtime.CloseWindow();
	}
	
	/// <summary>
	/// Clears the static reference so other code does not reach a destroyed window.
	/// </summary>
	void OnDestroy()
    {
        runtime = null;
    }

    /// <summary>
    /// Maps each level number from 1 to 30 to one of 15 location pictures, so several levels share
    /// an image, e.g. levels 3 and 12 both give "pic_lv_3". Any other level number falls through
    /// the switch and gives "pic_lv_0".
    /// </summary>
    string GetLocationImageName()
    {
        int level = LevelSelectWindow.runtime.selectedLevelButton.levelNum;
        int picNum = 0;
        switch (level)
        {
            case 1:  picNum = 1; break;
            case 2: case 6:  picNum = 2; break;
            case 3: case 12: picNum = 3; break;
		    case 4: case 13: case 22: picNum = 4; break;
		    case 10: case 14: case 19: picNum = 5; break;
		    case 8: case 17:  picNum = 6; break;
		    case 11: case 16: picNum = 7; break;
		    case 15: case 26: picNum = 8; break;
		    case 18: case 24: picNum = 9; break;
		    case 20: case 28: picNum = 10; break;
		    case 21: case 29: picNum = 11; break;
		    case 7: case 23: picNum = 12; break;
		    case 9: case 25: picNum = 13; break;
		    case 5: case 27: picNum = 14; break;
		    case 30: picNum = 15; break;
        }
        return "pic_lv_" + picNum.ToString();
    }
	#endregion
}
