/*
 * Checks the menu paths for options, language, credits, sound, more games, sharing and
 * achievements, starting each test as a returning player through Play. OnMap adds the step from
 * the main menu onto the map, Printed captures what an action writes to the console so that alert
 * and mail messages can be checked, and Source reads an AudioSource by object name. Several tests
 * end by asserting that Play.Errors is empty, so any error or exception the game logged during the
 * run fails them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Starts a returning player with the given saved ints and moves from the main menu onto the
    /// map; the caller owns the result and disposes it.
    /// </summary>
    static Play OnMap(params string[] savedInts)
    {
        var play = Play.Returning(savedInts);
        play.Run("click Play", "wait 2");
        return play;
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter while act runs; the finally puts the old writer back
    /// even if act throws, so later output is not captured.
    /// </summary>
    static string Printed(Action act)
    {
        TextWriter was = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { act(); } finally { Console.SetOut(was); }
        return sw.ToString();
    }

    static AudioSource Source(string name) { return Play.Get<AudioSource>(name); }

    [Fact]
    public void OptionsShowTheVersionAndSetVolumesThatActAndLastAcrossARestart()
    {
        using (var play = OnMap())
        {
            play.Run("click BtnOptions");
            Assert.Equal("v 1.1.0", Play.Get<UILabel>("WindowOptions/Version").text);
            // Tapping the sound slider's background sets the sound volume to 0.5 and tapping the
            // music slider's foreground sets music to 0; the menu music keeps playing, silently.
            play.Run("tap SoundSlider/Background", "tap MusicSlider/Foreground");
            Assert.Equal(0.5f, SoundConstructor.runtime.GetCurrentSoundVolume(), 2);
            Assert.Equal(0f, Source("Menu_Music_0").volume);
            Assert.True(Source("Menu_Music_0").isPlaying);
            // Support writes a mail line to the console, and Printed catches it.
            Assert.Contains("[mail] support@example.com", Printed(() => play.Run("click Support")));
            play.Run("click Resume", "wait 0.1");
            Assert.Null(Play.Find("WindowOptions"));
            // After Resume closes the options and the game restarts, the saved volumes must be
            // applied both to the sources and to the slider.
            play.Restart();
            Assert.Equal(0.5f, Source("button_0").volume, 2);
            Assert.Equal(0f, Source("Menu_Music_0").volume);
            play.Run("click Play", "wait 2", "click BtnOptions");
            Assert.Equal(0.5f, Play.Get<UISlider>("SoundSlider").sliderValue, 2);
            Assert.Equal("", Play.Errors);
        }
    }

    [Fact]
    public void LanguageChangesTextFlagAndLogoAndTheLastChoiceReturnsAfterARestart()
    {
        using (var play = OnMap())
        {
            // From English, Next goes to German, and the caption, flag and name change at once.
            play.Run("click BtnOptions", "click LanguageNext");
            Assert.Equal("Optionen", Play.Get<UILabel>("WindowOptions/Caption").text);
            Assert.Equal("de", Play.Get<UISprite>("Language/Flag").spriteName);
            play.Run("click LanguageNext");
            Assert.Equal("Настройки", Play.Get<UILabel>("WindowOptions/Caption").text);
            Assert.Equal("Русский", Play.Get<UILabel>("Language/Name").text);
            Assert.Equal("ru", Play.Get<UISprite>("Language/Flag").spriteName);
            Assert.Equal("Выход", Localization.instance.Get("exit"));
            // The menu logo has a sprite for each language: dos_logo_1 for Russian here, and
            // dos_logo_2 for English in the next test.
            Assert.Equal("dos_logo_1", MainMenuWindow.runtime.Title.spriteName);
            // The choice is stored under GameLanguage and is read back as the current language
            // after a restart.
            Assert.Equal("Russian", PlayerPrefs.GetString("GameLanguage"));
            play.Restart();
            Assert.Equal("Russian", Localization.instance.currentLanguage);
            Assert.Equal("dos_logo_1", Play.Get<UISprite>("MainMenu/Title").spriteName);
        }
    }

    [Fact]
    public void LanguageCyclingWrapsBothWays()
    {
        using (var play = OnMap())
        {
            // Back from English wraps to Russian. Three more Backs come round to Russian again, so
            // the cycle has three languages, and Next from Russian wraps forward to English.
            play.Run("click BtnOptions", "click LanguageBack");
            Assert.Equal("Russian", Localization.instance.currentLanguage);
            play.Run("click LanguageBack", "click LanguageBack", "click LanguageBack");
            Assert.Equal("Russian", Localization.instance.currentLanguage);
            play.Run("click LanguageNext");
            Assert.Equal("English", Localization.instance.currentLanguage);
            Assert.Equal("dos_logo_2", MainMenuWindow.runtime.Title.spriteName);
        }
    }

    [Fact]
    public void CreditsScrollByThemselvesStopWhenDraggedAndExitCloses()
    {
        using (var play = OnMap())
        {
            // Opening the credits from the options must close the options window.
            play.Run("click BtnOptions", "click Credits");
            Assert.Null(Play.Find("WindowOptions"));
            Transform list = Play.Find("WindowCredits/Panel/List").transform;
            float y = list.localPosition.y;
            play.Run("wait 2");
            // The list must rise more than 30 units in two seconds with no input.
            Assert.True(list.localPosition.y > y + 30);
            // Once dragged, the list must stay still, so its y after the drag equals its y two
            // seconds later.
            play.Run("drag Line3 Line2");
            y = list.localPosition.y;
            play.Run("wait 2");
            Assert.Equal(y, list.localPosition.y);
            Assert.Equal("v 1.1.0", Play.Get<UILabel>("WindowCredits/Version").text);
            play.Run("click Exit", "wait 0.1");
            Assert.Null(Play.Find("WindowCredits"));
        }
    }

    [Fact]
    public void MusicFollowsTheSceneAndButtonsPlayTheirSound()
    {
        // TutorLevel1=1 is seeded for the level start below. On the map the menu music must be
        // playing and looping.
        using (var play = OnMap("TutorLevel1=1"))
        {
            Assert.True(Source("Menu_Music_0").isPlaying && Source("Menu_Music_0").loop);
            play.Run("click BtnOptions");
            // A button click plays the button sound, which does not loop.
            Assert.True(Source("button_0").isPlaying);
            Assert.False(Source("button_0").loop);
            // Starting level 1 swaps the menu music for the game music, and leaving through pause
            // swaps it back.
            play.Run("click Resume", "click LevelButton_01", "click Start", "wait 1");
            Assert.True(Source("Game_Music_0").isPlaying);
            Assert.False(Source("Menu_Music_0").isPlaying);
            play.Run("click btnPause", "click btnExit", "wait 2");
            Assert.True(Source("Menu_Music_0").isPlaying);
            Assert.False(Source("Game_Music_0").isPlaying);
        }
    }

    [Fact]
    public void SoundPoolsPlayLoopAndStopByNameAndHoldEightCopies()
    {
        using (var play = Play.Returning())
        {
            // Eight plays of BUTTON succeed and a ninth as button fails, so the pool holds eight
            // copies and the name is matched in either case.
            for (int i = 0; i < 8; i++) Assert.True(SoundConstructor.runtime.SoundPlay("BUTTON", true));
            Assert.False(SoundConstructor.runtime.SoundPlay("button"));
            // SoundStop stops only button_0 here, and button_1 keeps playing.
            Assert.True(SoundConstructor.runtime.SoundStop("button"));
            Assert.False(Source("button_0").isPlaying);
            Assert.True(Source("button_1").isPlaying);
            // Playing Game_Music stops the menu music; an unknown name makes SoundPlay return
            // false.
            SoundConstructor.runtime.SoundPlay("Game_Music", true);
            Assert.False(Source("Menu_Music_0").isPlaying);
            Assert.True(Source("Game_Music_0").isPlaying);
            Assert.False(SoundConstructor.runtime.SoundPlay("no_such_sound"));
        }
    }

    [Fact]
    public void MoreGamesLightsThePageInViewOpensTheStoreOnlyOnlineAndReturns()
    {
        using (var play = Play.Returning())
        {
            play.Run("click MoreGames", "wait 1");
            Assert.Equal("MoreGames", Application.loadedLevelName);
            // Dragging the second game into view checks its page box and clears the first one.
            play.Run("drag Game2 Game1", "wait 1");
            Assert.True(Play.Get<UICheckbox>("Page2").isChecked);
            Assert.False(Play.Get<UICheckbox>("Page1").isChecked);
            play.Run("click Game2");
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.dragonfire.free", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
            // Offline, the same click prints an alert and opens no URL, as the count taken before
            // and after shows.
            Application.internetReachability = NetworkReachability.NotReachable;
            int urls = Application.OpenedURLs.Count;
            Assert.Contains("[alert]", Printed(() => play.Run("click Game2")));
            Assert.Equal(urls, Application.OpenedURLs.Count);
            // Exit and the back key both lead to LevelSelect, not to the main menu the test
            // started from.
            play.Run("click Exit", "wait 1");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            play.Run("click MoreGames", "wait 1", "back", "wait 1");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            Assert.Equal("", Play.Errors);
        }
    }

    [Fact]
    public void AMenuSceneLoadedOverTheOpenOneTakesOverItsWindows()
    {
        using (var play = Play.Returning())
        {
            // Loads LevelSelect on top of the open main menu. Two seconds later only one
            // MenuController may be left, with windowTransformList[1] as its popup window.
            Application.LoadLevelAdditive("LevelSelect");
            play.Run("wait 2");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuController>());
            Assert.Equal(MenuController.runtime.windowTransformList[1], MenuController.runtime.popupWindow);
            // The remaining controller must still work: Play reaches the map and no errors are
            // logged.
            play.Run("click Play", "wait 2");
            Assert.NotNull(Play.Find("Header"));
            Assert.Equal("", Play.Errors);
        }
    }

    [Fact]
    public void SharingSignedOutReportsFailureAndTheMenuGoesOn()
    {
        using (var play = Play.Returning())
        {
            // While signed out, Facebook and Twitter each print the localized post_failed alert
            // after the share message, and the menu keeps working afterwards.
            string printed = Printed(() => play.Run("click TellFriends", "click Facebook", "click Twitter"));
            Assert.Contains("[share]", printed);
            Assert.Contains("[alert] Facebook: " + Localization.Localize("post_failed"), printed);
            Assert.Contains("[alert] Twitter: " + Localization.Localize("post_failed"), printed);
            play.Run("click Play", "wait 2");
            Assert.NotNull(Play.Find("Header"));
            Assert.Equal("", Play.Errors);
        }
    }

    [Fact]
    public void BuildingTheTenthTrapCompletesSet10Traps()
    {
        // set10traps_count starts at 8, so the first trap built makes it 9 and leaves set10traps
        // false; the second trap completes it.
        using (var play = OnMap("TutorLevel1=1", "set10traps_count=8"))
        {
            play.Run("click LevelButton_01", "click Start", "wait 1", "tap Cell_7_14", "click btnTrap", "click btnApprove");
            Assert.Equal(9, PlayerPrefs.GetInt("set10traps_count"));
            Assert.False(PlayerPrefsX.GetBool("set10traps"));
            play.Run("tap Cell_5_7", "click btnTrap", "click btnApprove");
            Assert.True(PlayerPrefsX.GetBool("set10traps"));
        }
    }

    [Fact]
    public void AnAchievementIsDoneAfterItsCountAndStaysDoneAfterARestart()
    {
        using (var play = OnMap("Level_1_mode_Normal=1"))
        {
            // One activation of killBoss marks it done. After a restart, a second activation
            // leaves killBoss_count at 1.
            AchivementService.instance.Activate(AchiveType.killBoss);
            Assert.True(PlayerPrefsX.GetBool("killBoss"));
            play.Restart();
            AchivementService.instance.Activate(AchiveType.killBoss);
            Assert.Equal(1, PlayerPrefs.GetInt("killBoss_count"));
            // The achievements window opens from the map and Exit closes it.
            play.Run("click Play", "wait 2", "click BtnAchieve");
            Assert.NotNull(Play.Find("Achievements"));
            play.Run("click Exit");
            Assert.Null(Play.Find("Achievements"));
        }
    }
}
