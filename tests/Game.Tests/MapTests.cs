/*
 * Drives the level-select map through Play, each test on a fresh data folder seeded with saved
 * ints, and checks what the scene shows and what the runtime keeps. Commands such as click, wait,
 * drag, tap and pinch go through Play.Run, objects are looked up by name with Play.Find and
 * Play.Get, and state is read straight from statics such as RuntimeGDK.runtime and
 * GlobalDataKeeper. Play.Restart quits and starts again on the same folder, so checks made after
 * it test what the game saved. A test with two using blocks gets two separate folders.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    [Fact]
    public void PlayOpensTheMapAndBackReturnsToTheMainMenu()
    {
        // Returning seeds isMustShowFirstSessionAnim=0, so the main menu is already up once the
        // game has started.
        using (var play = Play.Returning())
        {
            Assert.NotNull(Play.Find("MainMenu"));
            play.Run("click Play", "wait 2");
            Assert.Null(Play.Find("MainMenu"));
            // The header's gold label must show the runtime gold count exactly, as plain text.
            Assert.Equal(GlobalDataKeeper.goldCount.ToString(), Play.Get<UILabel>("Header/Gold").text);
            play.Run("click BtnBack", "wait 2");
            Assert.NotNull(Play.Find("MainMenu"));
            // Going back must remove the map's header as well as bring back the menu.
            Assert.Null(Play.Find("Header"));
        }
    }

    [Fact]
    public void MapShowsSavedProgressAndKeepsItAcrossARestart()
    {
        // Seeds level 2 as the level to play, two stars on level 1 and level 1's Normal mode as
        // passed.
        using (var play = Play.Returning("levelToPlay=2", "Level_1_stars=2", "Level_1_mode_Normal=1"))
        {
            play.Run("click Play", "wait 2");
            // Buttons exist up to the level to play and no further, so 02 is there and 03 is not.
            Assert.NotNull(Play.Find("LevelButton_02"));
            Assert.Null(Play.Find("LevelButton_03"));
            // With two stars saved, the second and third star sprites differ, and the Normal mode
            // chip shows as passed.
            Assert.Equal("star_level_2_2", Play.Get<UISprite>("LevelButton_01/Star2").spriteName);
            Assert.Equal("star_level_1_2", Play.Get<UISprite>("LevelButton_01/Star3").spriteName);
            Assert.Equal("chip_level_2", Play.Get<UISprite>("LevelButton_01/Mode0").spriteName);
            GlobalDataKeeper.goldCount = 1234;
            // Gold set at runtime and the seeded progress must both survive the quit and restart,
            // which tests the save made on quit.
            play.Restart();
            Assert.Equal(1234, GlobalDataKeeper.goldCount);
            Assert.Equal(2, RuntimeGDK.runtime.levelToPlay.num);
            Assert.Equal(2, RuntimeGDK.runtime.levels[1].gainedStars);
            play.Run("pause");
            Assert.Equal(5, EtceteraAndroid.scheduled.Count);
        }
    }

    [Fact]
    public void StartWindowFollowsTheModeRulesAndStartsTheChosenMode()
    {
        // Level 1 is seeded with Normal passed and three stars, which the mode checks below rely
        // on.
        using (var play = Play.Returning("Level_1_mode_Normal=1", "Level_1_stars=3"))
        {
            play.Run("click LevelButton_01");
            Assert.Equal("Level 1", Play.Get<UILabel>("Caption").text.Trim());
            play.Run("click OneLife");
            // With this save OneLife shows a lock, and Start must then leave the game on
            // LevelSelect.
            Assert.NotNull(Play.Find("LockLabel"));
            play.Run("click Start", "wait 1");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            // Unique is open with this save: choosing it hides the lock, and Start stores the mode
            // and loads the scene named "1".
            play.Run("click Unique");
            Assert.Null(Play.Find("LockLabel"));
            play.Run("click Start", "wait 1");
            Assert.Equal(LevelModeType.Unique, Common.getLevelsInfoKeeper().selectedLevelModType);
            Assert.Equal("1", Application.loadedLevelName);
        }
    }

    [Fact]
    public void CloseShutsTheStartWindowAndALockedLevelOpensNothing()
    {
        using (var play = Play.Returning())
        {
            play.Run("click LevelButton_01", "click Close", "wait 0.1");
            Assert.Null(Play.Find("WindowStartLevel"));
            // Calls the click handler directly for level 2, which this save has not opened, so no
            // window may be set afterwards.
            LevelSelectWindow.runtime.handleButtonLevelClicked(Driver.Find("LevelButton_02", false).GetComponent<LevelButton>());
            Assert.Null(GameMenuController.runtime.CurrentWindows);
        }
    }

    [Fact]
    public void DraggingStopsCentringAndDoubleTapOrPinchZoomsWithinBounds()
    {
        using (var play = Play.Returning("levelToPlay=3"))
        {
            play.Run("click Play", "wait 3");
            // Starts a centring on button 03 so that the drag below has one to cancel.
            LevelSelectWindow.runtime.centerOnObject(Play.Find("LevelButton_03"), 0.2f, 0.1f);
            play.Run("drag Gold LevelButton_01");
            Assert.Null(Play.Find("LevelButton_03").GetComponent<SSSCenterOnChild>());
            float before = RuntimeGDK.runtime.mapScale;
            // Two taps in a row act as a double tap: the scale must rise but stay at or below 1.4,
            // and a pinch must then lower it again.
            play.Run("tap Gold", "tap Gold", "wait 2");
            Assert.True(RuntimeGDK.runtime.mapScale > before);
            Assert.True(RuntimeGDK.runtime.mapScale <= 1.4f);
            float zoomed = RuntimeGDK.runtime.mapScale;
            play.Run("pinch MapImage together");
            Assert.True(RuntimeGDK.runtime.mapScale < zoomed);
        }
    }

    [Fact]
    public void CentringSpringsOntoTheButtonThenCallsOnFinished()
    {
        using (var play = Play.Returning("levelToPlay=3"))
        {
            play.Run("click Play", "wait 3");
            bool finished = false;
            // centerOnObject returns the object whose onFinished is set; the flag records that it
            // fired within the five-second wait.
            LevelSelectWindow.runtime.centerOnObject(Play.Find("LevelButton_03"), 5f, 0.1f).onFinished = () => finished = true;
            play.Run("wait 5");
            Assert.True(finished);
            UIPanel panel = Play.Get<UIPanel>("MapPanel");
            // Moves the button into the panel's space so it can be compared with clipRange, whose
            // x is the view centre; the button must sit within 0.2 of it.
            Vector3 p = panel.transform.InverseTransformPoint(Play.Find("LevelButton_03").transform.position);
            Assert.InRange(p.x - panel.clipRange.x, -0.2f, 0.2f);
        }
    }

    [Fact]
    public void MapHintShowsOnceByTheHighestOpenLevel()
    {
        using (var play = Play.Returning("levelToPlay=2"))
        {
            play.Run("click Play", "wait 1");
            Assert.Equal("M1_R1", Play.Get<UILocalize>("MapTutorial/Text").key);
            play.Run("click Confirm");
            Assert.Null(Play.Find("MapTutorial"));
            // After Confirm and a restart the hint must stay closed, so its seen state has been
            // saved.
            play.Restart();
            play.Run("click Play", "wait 1");
            Assert.Null(Play.Find("MapTutorial"));
        }
    }

    [Fact]
    public void QuestMarkerHidesUntilItsLevelIsDoneAndOpensItsHint()
    {
        using (var play = Play.Returning())
        {
            // A fresh save shows no quest marker; the second block seeds level 1 as passed, in a
            // new folder.
            Assert.Null(Play.Find("MarkerQuest_1"));
        }
        using (var play = Play.Returning("levelToPlay=2", "Level_1_mode_Normal=1"))
        {
            play.Run("click Play", "wait 1", "click MarkerQuest_1/Marker");
            Assert.Equal("quest_1", Play.Get<UILocalize>("MapTutorial/Text").key);
        }
    }

    [Fact]
    public void AfterAWinTheMapPlaysTheStarsAndUnlockAndEndsTheSequence()
    {
        using (var play = Play.Returning("levelToPlay=2", "Level_1_mode_Normal=1", "Level_1_stars=3"))
        {
            // These flags put the runtime in the state that a return from a won level leaves,
            // before LevelSelect loads through the preloader.
            RuntimeGDK.runtime.isFromLevel = true;
            RuntimeGDK.runtime.isMustShowStarAnimation = true;
            RuntimeGDK.runtime.showStarAnimationForLevelNum = 1;
            RuntimeGDK.runtime.isNewLevelOpened = true;
            AnimatedPreloader.LoadLevel("LevelSelect");
            play.Run("wait 1");
            // One second in, the dot leading to level 2 is still hidden; after forty seconds it
            // shows and isNewLevelOpened is cleared.
            Assert.False(Driver.Find("LevelButton_02/Dot_02", false).activeSelf);
            play.Run("wait 40");
            Assert.False(RuntimeGDK.runtime.isNewLevelOpened);
            Assert.True(Driver.Find("LevelButton_02/Dot_02", false).activeSelf);
            Assert.Empty(Play.Find("LevelButton_01").GetComponentsInChildren<TweenScale>(true));
        }
        // A replay of a passed level that gains stars opens no level: the stars end the sequence.
        using (var play = Play.Returning("levelToPlay=2", "Level_1_mode_Normal=1", "Level_1_stars=3"))
        {
            RuntimeGDK.runtime.isFromLevel = true;
            RuntimeGDK.runtime.isMustShowStarAnimation = true;
            RuntimeGDK.runtime.showStarAnimationForLevelNum = 1;
            AnimatedPreloader.LoadLevel("LevelSelect");
            play.Run("wait 10");
            Assert.Empty(Play.Find("LevelButton_01").GetComponentsInChildren<TweenScale>(true));
            // ToggleInput_counter must be back at zero when the shorter sequence ends.
            Assert.Equal(0, Common.ToggleInput_counter);
        }
    }

    [Fact]
    public void FooterLeadsToTheShopsAndTheAdComesEverySixthShopLoad()
    {
        using (var play = Play.Returning("Level_1_mode_Normal=1"))
        {
            play.Run("click Play", "wait 2", "click BtnInventory", "wait 1");
            Assert.Equal("HeroShop", Application.loadedLevelName);
            // Five direct loads leave ShopCartboostCounter at 5, and the sixth resets it to 0.
            for (int i = 0; i < 5; i++) RuntimeGDK.LoadHeroShop();
            Assert.Equal(5, RuntimeGDK.ShopCartboostCounter);
            RuntimeGDK.LoadHeroShop();
            Assert.Equal(0, RuntimeGDK.ShopCartboostCounter);
        }
        using (var play = Play.Returning())
        {
            play.Run("click MoreGames", "wait 1");
            Assert.Equal("MoreGames", Application.loadedLevelName);
        }
    }

    [Fact]
    public void BackKeyGoesBackFromTheMapAndQuitsFromTheMainMenu()
    {
        using (var play = Play.Returning())
        {
            // Back on the map returns to the main menu without asking to quit; a second back from
            // the menu sets Host.QuitRequested.
            play.Run("click Play", "wait 2", "back", "wait 2");
            Assert.NotNull(Play.Find("MainMenu"));
            Assert.False(Host.QuitRequested);
            play.Run("back");
            Assert.True(Host.QuitRequested);
        }
    }
}
