/*
 * Shows the victory screen when a level is won. Start registers the Facebook callbacks, marks the
 * loaded level mode as completed and calls ShowWinInfo. ShowWinInfo logs analytics, updates the
 * mode icons and stars, works out the gold and item rewards and grants them through
 * GlobalDataKeeper and ItemsKeeper. Update then counts the gold label up from zero over
 * countViewTime seconds, unless the star animation finishes first. The share buttons post to
 * Facebook or Twitter, and when a share succeeds, HideUI greys out and disables the pressed
 * button. OnDestroy removes the Facebook handlers that Start added.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text;
using P31RestKit;

/// <summary>
/// Win window.
/// </summary>
public class WinWindow : BaseWindow
{
    public static WinWindow runtime;
    public StarsController starsController;
    public UILabel StarsPoint;
    public UISprite sprite_rewardItem1;
    public UISprite sprite_rewardItem2;
    /// <summary>
    /// Seconds the gold label takes in Update to count up from 0 to goldReward.
    /// </summary>
    public float countViewTime = 2.0f;
    /// <summary>
    /// Mode icons in the order Normal, Unique, OneLife, the same order SelectMode uses for
    /// ModesSelected and Buttons.
    /// </summary>
    public UISprite[] Modes;
    public GameObject[] ModesSelected;
    public GameObject[] ModesLock;
    public GameObject[] ModesUnlock;
    public TweenScale[] Buttons;
    public GameObject FbButton;
    private float countViewTimer;
    private bool showCountView;
    /// <summary>
    /// Gold granted for this win after the upgrade bonus. It is set once in ShowWinInfo and reused
    /// by the count-up and by the share texts.
    /// </summary>
    private int goldReward;

    /// <summary>
    /// Share button that was pressed last. The Facebook and Twitter callbacks grey out this button
    /// once a share completes.
    /// </summary>
    private GameObject _btn;
    /// <summary>
    /// Set after the first accepted Facebook share, so that later success callbacks are ignored.
    /// </summary>
    private bool postFB;


	protected override void Start() 
	{
        FbButton.SetActive(GameApi.IsFreeGame);
        // Normal time and the system sleep setting apply while the win screen is shown.
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        
        // Chooses the localized victory art for Russian, English or German. Any other language
        // keeps the sprite already assigned.
        if (Localization.instance.currentLanguage == "Russian") { VictorySprite.spriteName = "victory_RUS_1"; } else if (Localization.instance.currentLanguage == "English") { VictorySprite.spriteName = "victory_EN_1"; } else if (Localization.instance.currentLanguage == "German") { VictorySprite.spriteName = "victory_DE_1"; }
        VictorySprite.MakePixelPerfect();
        
        base.Start();

		// If the star animation ends before the count-up does, the label jumps to the full reward
		// and Update stops counting.
		starsController.OnStarAnimEnded += () => 
		{
		  StarsPoint.text = goldReward.ToString();
		  showCountView = false;
		};

        FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
        FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
        FacebookManager.shareDialogSucceededEvent += shareDialogSucceededEvent;

        SoundConstructor.runtime.SoundStop("Game_Music");
        SoundConstructor.runtime.SoundPlay("Win", false);

        // The mode is marked completed before ShowWinInfo runs, so ModeComplete already shows the
        // current mode as open.
        RuntimeGDK.runtime.levels[Common.getLoadedLevelInfo().levelNum].setIsModeCompleted(Common.getLoadedLevelInfo().mode, true);

        ShowWinInfo();
        runtime = this;
    }

    /// <summary>
    /// Sets each mode icon to open or locked from the saved completion flags. The Unique and
    /// OneLife icons stay hidden, with their lock overlays shown, until that mode is completed.
    /// </summary>
    private void ModeComplete()
    {
        LevelInfo curLevelInfo = RuntimeGDK.runtime.levels[Common.getLoadedLevelInfo().levelNum];

        Modes[0].spriteName = curLevelInfo.getIsModeCompleted(LevelModeType.Normal) ? "ico_normal_mode_open" : "ico_normal_mode_lock";

        if (curLevelInfo.getIsModeCompleted(LevelModeType.Unique))
        {
            Modes[1].spriteName = "ico_onewave_mode_open";
            Modes[1].gameObject.SetActive(true);
            ModesLock[0].gameObject.SetActive(false);
        }
        else
        {
            Modes[1].spriteName = "ico_onewave_mode_lock";
            Modes[1].gameObject.SetActive(false);
            ModesLock[0].gameObject.SetActive(true);
        }

        if (curLevelInfo.getIsModeCompleted(LevelModeType.OneLife))
        {
            Modes[2].spriteName = "ico_onelife_mode_open";
            Modes[2].gameObject.SetActive(true);
            ModesLock[1].gameObject.SetActive(false);
        }
        else
        {
            Modes[2].spriteName = "ico_onelife_mode_lock";
            Modes[2].gameObject.SetActive(false);
            ModesLock[1].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears all three highlights, then highlights the given mode and enables the scale tween on
    /// its button.
    /// </summary>
    private void SelectMode(LevelModeType Mode)
    {
        ModesSelected[0].SetActive(false);
        ModesSelected[1].SetActive(false);
        ModesSelected[2].SetActive(false);


        if (Mode == 0)
        {
            ModesSelected[0].SetActive(true);
            Buttons[0].enabled = true;

        }
        if (Mode == LevelModeType.OneLife)
        {
            ModesSelected[2].SetActive(true);
            Buttons[2].enabled = true;

        }
        if (Mode == LevelModeType.Unique)
        {
            ModesSelected[1].SetActive(true);
            Buttons[1].enabled = true;

        }
    }

    void Update()
    {
        if (!showCountView)
        {
            return;
        }

        // Uses unscaledDeltaTime, so the count-up lasts countViewTime seconds at any frame rate,
        // also while the game is paused.
        countViewTimer += Time.unscaledDeltaTime;
        if (countViewTimer < countViewTime)
        {
            // Linear count-up. With goldReward 100 and countViewTime 2, after 0.5 s the label
            // shows (int)(100 / 2 * 0.5) = 25.
            StarsPoint.text = ((int)(goldReward / countViewTime * countViewTimer)).ToString();
        }
        else
        {
            StarsPoint.text = goldReward.ToString();
            showCountView = false;
        }
    }

    /// <summary>
    /// Grants rewards on every call, so calling it a second time would add the gold and items
    /// again.
    /// </summary>
    private void ShowWinInfo()
    {
        showCountView = true;
        countViewTimer = 0.0f;

        // The play time since GameWindow.beginTime goes into the analytics events, and beginTime
        // is then reset to now.
        System.TimeSpan timespan = DateTime.Now.Subtract(GameWindow.runtime.beginTime);
        GameWindow.runtime.beginTime = System.DateTime.Now;

        // A value of -1 is left unchanged. Any other value advances by one on each win.
        var latestIndex = RuntimeGDK.runtime.WindowInventoryHeroTutor;
        if (latestIndex != -1)
        {
            latestIndex += 1;
            RuntimeGDK.runtime.WindowInventoryHeroTutor = latestIndex;
        }

        var latestLevel = new Dictionary<string, string>();

        // This snapshot decides whether the rating counter changes, while the writes go through
        // RuntimeGDK.runtime.RateIndex.
        int indexRate = RuntimeGDK.runtime.RateIndex;

        SelectMode(Common.getLoadedLevelInfo().mode);
        ModeComplete();

        if (Common.getLoadedLevelInfo().mode != LevelModeType.Normal)
        {
            // Non-normal modes call SetStars with the level's saved star count. The Normal branch
            // instead calls ActivateStars with this run's stars taken from GameWindow.
            var curLevelInfo = RuntimeGDK.runtime.levels[FillGrid.runtime.curLevelInfo.levelNum];
            starsController.SetStars(curLevelInfo.gainedStars);
            
            if (Common.getLoadedLevelInfo().mode == LevelModeType.OneLife)
            {
                var parms = new Dictionary<string, string>
                {
                    {"mode ", LevelModeType.OneLife.ToString()},
                    {"time", timespan.ToString()},
                    {"level", GlobalDataKeeper.currentLevelNum.ToString()}
                };
                GameApi.FlurryLogEventWithParams("win_level", parms);
                latestLevel.Add("one_life_win", GlobalDataKeeper.currentLevelNum.ToString());
            }
            else
            {
                ModesLock[1].gameObject.SetActive(false);
                ModesUnlock[1].SetActive(true);
                ModesUnlock[1].animation.Play();

                var parms = new Dictionary<string, string>
                {
                    {"mode ", LevelModeType.Unique.ToString()},
                    {"time", timespan.ToString()},
                    {"level", GlobalDataKeeper.currentLevelNum.ToString()}
                };
                GameApi.FlurryLogEventWithParams("win_level", parms);
                latestLevel.Add("one_wave_win", GlobalDataKeeper.currentLevelNum.ToString());
            }

            // Any win in a non-normal mode advances the rating counter unless it is -1.
            if (indexRate != -1)
            {
                RuntimeGDK.runtime.RateIndex = RuntimeGDK.runtime.RateIndex + 1;
            }
        }
        else
        {
            ModesLock[0].gameObject.SetActive(false);
            ModesUnlock[0].SetActive(true);
            ModesUnlock[0].animation.Play();
            starsController.gameObject.SetActive(true);
            var starsNum = GameWindow.runtime.gainedStars;
            starsController.ActivateStars(starsNum);

            var parms = new Dictionary<string, string>
            {
                {"mode ", LevelModeType.Normal.ToString()},
                {"stars", RuntimeGDK.runtime.levels[Common.getLoadedLevelInfo().levelNum].gainedStars.ToString()},
                {"time", timespan.ToString()},
                {"level", GlobalDataKeeper.currentLevelNum.ToString()}
            };

            GameApi.FlurryLogEventWithParams("win_level", parms);
            latestLevel.Add("normal_win", GlobalDataKeeper.currentLevelNum.ToString());

            // In Normal mode a three-star win advances the counter and fewer stars reset it to 0.
            // A value of -1 is never touched.
            if (indexRate != -1)
            {
                if (starsNum == 3)
                {
                    RuntimeGDK.runtime.RateIndex = RuntimeGDK.runtime.RateIndex + 1;
                }
                else
                {
                    RuntimeGDK.runtime.RateIndex = 0;
                }
            }
        }

        // latestLevel holds exactly one entry, keyed by the mode that was won.
        GameApi.FlurryLogEventWithParams("Levels_storage", latestLevel);


        // GOLD REWARD //
        List<int> rewardItemIds = getCurItemIdsReward();
        goldReward = getCurGoldReward();
        // Applies the gold upgrade as a percentage. For example, 150 gold with an upgrade value of
        // 20 gives (int)(150 * 1.2) = 180.
        goldReward = (int)(goldReward * (1 + (RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusGoldPercentOnReward)/100f)));

        // The reward panel is hidden only when there is neither gold nor an item. Otherwise the
        // gold is added to the player's total here, once per call.
        if (goldReward <= 0 && rewardItemIds.Count == 0)
        {
            StarsPoint.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            StarsPoint.transform.parent.gameObject.SetActive(true);
            StarsPoint.text = goldReward.ToString();
            GlobalDataKeeper.goldCount += goldReward;
        }

        // ITEMS REWARD //
        sprite_rewardItem1.gameObject.SetActive(rewardItemIds.Count > 0);
        sprite_rewardItem2.gameObject.SetActive(rewardItemIds.Count > 1);
        // Each granted item is added to the owned items and saved at once. Ids of -1 have already
        // been removed.
        if (rewardItemIds.Count > 0)
        {
            sprite_rewardItem1.spriteName = "Item_" + rewardItemIds[0];
            ItemsKeeper.runtime.buyedItems.Add(rewardItemIds[0]);
            ItemsKeeper.runtime.saveChangeableItems();
        }
        if (rewardItemIds.Count > 1)
        {
            sprite_rewardItem2.spriteName = "Item_" + rewardItemIds[1];
            ItemsKeeper.runtime.buyedItems.Add(rewardItemIds[1]);
            ItemsKeeper.runtime.saveChangeableItems();
        }
    }

    /// <summary>
    /// Pays only the part of the level's first-reward gold that has not yet been earned in this
    /// mode, then stores the new total. Example in Normal mode: firstReward.gold 100, 2 stars and
    /// 30 already earned gives 50, capped at 100 - 30 = 70, so 50 is paid and 80 is stored. Once
    /// the total reaches firstReward.gold, further wins pay 0.
    /// </summary>
    private int getCurGoldReward()
    {
        int goldReward = 0;

        StaticLevelInfo curLevelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(FillGrid.runtime.curLevelInfo.levelNum, FillGrid.runtime.curLevelInfo.mode);
        LevelInfo levelInfo = RuntimeGDK.runtime.levels[FillGrid.runtime.curLevelInfo.levelNum];
        bool isFirstItemRewardGained = levelInfo.getIsFirstItemRewardGained(curLevelInfo.mode);
        int levelGainedGold = levelInfo.getGainedGold(curLevelInfo.mode);

        if (levelGainedGold < curLevelInfo.firstReward.gold)
        {
            if (curLevelInfo.mode != LevelModeType.Normal)
            {
                goldReward = curLevelInfo.firstReward.gold;
            }
            else
            {
                float rewardMul = 0;
                // In Normal mode the share depends on the level's saved stars: 1 gives 25%, 2
                // gives 50%, 3 gives 100%, and any other value gives 0.
                if (levelInfo.gainedStars == 1)
                {
                    rewardMul = 0.25f;
                }
                else if (levelInfo.gainedStars == 2)
                {
                    rewardMul = 0.5f;
                }
                else if (levelInfo.gainedStars == 3)
                {
                    rewardMul = 1f;
                }
                goldReward = (int)(curLevelInfo.firstReward.gold * rewardMul);
            }
            // The cap keeps the stored total from going above firstReward.gold.
            goldReward = Mathf.Min(goldReward, Mathf.Max(0, curLevelInfo.firstReward.gold - levelGainedGold));
            levelInfo.setGainedGold(curLevelInfo.mode, levelGainedGold + goldReward);
        }

        return goldReward;
    }

    /// <summary>
    /// The first win in a mode gives every first-reward item and marks them as gained. Later wins
    /// give one second-reward item, but only once all the first-reward gold has been earned. Ids of
    /// -1 are dropped, so the returned list may be empty.
    /// </summary>
    private List<int> getCurItemIdsReward()
    {
        List<int> rewardItemIds = new List<int>();
        StaticLevelInfo curLevelInfo = RuntimeGDK.runtime.prefab_Levels.getStaticLevelInfo(FillGrid.runtime.curLevelInfo.levelNum, FillGrid.runtime.curLevelInfo.mode);
        LevelInfo levelInfo = RuntimeGDK.runtime.levels[FillGrid.runtime.curLevelInfo.levelNum];
        int levelGainedGold = levelInfo.getGainedGold(curLevelInfo.mode);

        if (!levelInfo.getIsFirstItemRewardGained(curLevelInfo.mode))
        {
            foreach (ItemLevelReward itemReward in curLevelInfo.firstReward.itemsRewards)
            {
                rewardItemIds.Add(itemReward.itemId);
            }
            levelInfo.setIsFirstItemRewardGained(curLevelInfo.mode, true);
        } 
        else if (levelGainedGold >= curLevelInfo.firstReward.gold)
        {
            rewardItemIds.Add(curLevelInfo.secondReward.getRewardItemId());
        }

        rewardItemIds.RemoveAll(a => { return a == -1; });
        return rewardItemIds;
    }

    public void btnMainMenuClick()
    {
        Time.timeScale = 1;
        runtime = null;
        RuntimeGDK.LoadHeroShop();
    }

    public void btnRetryClick(BaseButton btn)
    {
        Application.LoadLevel(Application.loadedLevelName);
    }

    private void btnTFClicked(GameObject btn)
    {
	}

    private void OnEnable() {
	}

	private void OnDisable() {
	}

    /// <summary>
    /// Without a valid session this starts a login and ends. sessionOpenedEvent then calls the
    /// method again with the saved button to open the share dialog. The button is kept in _btn so
    /// the completion callbacks know which button to grey out.
    /// </summary>
    private void btnFBClicked(GameObject btn)
    {
        if (!GameApi.CheckForInternetConnectionWithNatification())
        {
            return;
        }
        Time.timeScale = 0;
        _btn = btn;
        if (!FacebookAndroid.isSessionValid())
        {
            string[] perms = { "email", "user_likes" };
            FacebookAndroid.loginWithReadPermissions(perms);
        }
        else
        {
            // The Russian text takes the level number from GlobalDataKeeper.currentLevelNum, while
            // other languages use the loaded level's levelNum. In both texts, <1> is the localized
            // mode name and <3> is the gold reward.
            var allContent = new Dictionary<string, object>
                {
                    {"link", Uri.EscapeUriString(SocialNetworkMessages.GameLink)},
                    {"name", "Defenders of Suntoria"},
                    {"picture", Uri.EscapeUriString(SocialNetworkMessages.ImageLink)},
                    {"caption", "Defenders of Suntoria"},
                    {
                        "description",
                        Localization.instance.currentLanguage == "Russian"
                            ? 
								"Я прошёл <2> уровень в режиме <1> на <3> звёзд!".Replace(
                                "<2>", GlobalDataKeeper.currentLevelNum.ToString())
                                .Replace("<1>", Localization.instance.Get(Common.getLoadedLevelInfo().mode.ToString()))
								.Replace("<3>", goldReward.ToString())
							:
							SocialNetworkMessages.FacebookWinMessage.Replace("<2>",
									Common.getLoadedLevelInfo().levelNum.ToString())
                                .Replace("<1>", Localization.instance.Get(Common.getLoadedLevelInfo().mode.ToString()))
                        		.Replace("<3>", goldReward.ToString())
                    }
                };
            FacebookAndroid.showFacebookShareDialog(allContent);
        }
    }

    /// <summary>
    /// Encodes the text as UTF-16 and decodes it back, which returns an equal string.
    /// </summary>
    private string GetInfo(string stroka)
    {
        UnicodeEncoding UE = new UnicodeEncoding();
        byte[] hashValue = UE.GetBytes(stroka);
        string newMessage = UE.GetString(hashValue);
        return newMessage;
    }


    private void mailComposerFinished(string result)
    {
    }

    private void dialogCompletedWithUrlEvent(string url)
    {
        // Only a returned URL that contains post_id= counts as a posted share.
        if (!url.Contains("post_id="))
        {
            //Do not contain post_id
            //User was canceled dialog
            return;
        }
        HideUI(_btn);
    }

    private void shareDialogSucceededEvent(Dictionary<string, object> obj)
    {
        if (postFB)
        {
            return;
        }
        try
        {
            object gest = new object();
            // Reads the completion gesture from the result. A value of cancel leaves the button
            // active. Any other value, including a missing key that leaves gest null, counts as
            // success.
            obj.TryGetValue("com.facebook.platform.extra.COMPLETION_GESTURE", out gest);
            string complGest = gest as string;
            if (complGest == "cancel")
            {
                return;
            }
            HideUI(_btn);
            postFB = true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    //New FB part
    private void sessionOpenedEvent()
    {
        // Unsubscribes before retrying, so only the first opened session repeats the share and
        // later logins do not.
        FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
        btnFBClicked(_btn);
    }
    //End FB

    private void reauthorizationSucceededEvent()
    {
    }


    /// <summary>
    /// Stops game time while the app is in the background and sets it to 1 on return, whatever
    /// value it had before.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    private void btnTWClicked(GameObject btn)
    {
        if (!GameApi.CheckForInternetConnectionWithNatification())
        {
            return;
        }
        // Unlike the Facebook share, the Twitter share keeps game time running.
        Time.timeScale = 1;
        _btn = btn;

        TwitterManager.tweetSheetCompletedEvent += OnPostedOnTwitter;
        string message = SocialNetworkMessages.TwitterWinMessage.Replace("<1>",
                            Localization.instance.Get(Common.getLoadedLevelInfo().mode.ToString()));
        // <1> becomes the localized mode name and <3> the gold reward.
        SocialNetwork.Instance.TwitterPost(message.Replace("<3>", goldReward.ToString()));
    }

    private void OnPostedOnTwitter(bool obj)
    {
        // A failed or cancelled tweet leaves the handler attached and the button active.
        if (!obj)
        {
            return;
        }
        HideUI(_btn);
        TwitterManager.tweetSheetCompletedEvent -= OnPostedOnTwitter;
    }

    /// <summary>
    /// Disabling the BoxCollider stops the button from taking clicks, so the button is expected to
    /// have one.
    /// </summary>
    public void HideUI(GameObject btn)
    {
        btn.GetComponent<BoxCollider>().enabled = false;
        MakeColor(btn);
    }

    private void MakeColor(GameObject btn)
    {
        var spriteList = btn.GetComponentsInChildren<UISprite>();
        foreach (var sprite in spriteList)
        {
            sprite.color = Color.gray;
        }

        var labeles = btn.GetComponentsInChildren<UILabel>();
        foreach (var label in labeles)
        {
            label.color = Color.gray;
        }
    }

    /// <summary>
    /// Removes the static Facebook handlers added in Start, so that events raised after this window
    /// is destroyed no longer reach it.
    /// </summary>
    private void OnDestroy()
    {
        FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
        FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedWithUrlEvent;
        FacebookManager.shareDialogSucceededEvent -= shareDialogSucceededEvent;
    }
    public UISprite VictorySprite;
}
