/*
 * Plays real levels through scripted input and checks the HUD, saved progress, spawning, pausing,
 * checkpoints, pathfinding, touch handling and rewards. Most tests start from Enter, which writes
 * saved progress and walks from the menu into a level in a chosen mode. Until advances time in
 * half-second steps and fails if its condition never becomes true. The helpers read live
 * singletons such as TempLevelController.runtime, FillGrid.runtime and SpawnController.runtime,
 * which exist only while a level is loaded. Several tests skip the UI and set fields or call
 * methods directly, for example the stars, pathfinding, touch and reward tests.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>A returning player enters a level from the map in the given mode (tutorials seen, levels 1-3 open).</summary>
    static Play Enter(int level, string mode = "Normal", params string[] saved)
    {
        // Extra keys follow the defaults. The win test passes levelToPlay=1 after the default
        // levelToPlay=3 and expects 2 after winning level 1.
        var play = Play.Returning(new[] { "TutorLevel1=1", "TutorLevel2=1", "TutorLevel3=1", "levelToPlay=3" }.Concat(saved).ToArray());
        // Level buttons are named with a zero-padded number, so level 1 clicks LevelButton_01.
        play.Run("click Play", "wait 2", "click LevelButton_0" + level, "click " + mode, "click Start", "wait 1");
        return play;
    }

    /// <summary>Runs the game half a second at a time until the condition holds (at most the given seconds).</summary>
    static void Until(Play play, Func<bool> done, float seconds = 60)
    {
        // The condition is checked before each step, so if it is already true no time passes; with
        // the default of 60 seconds the loop runs at most 120 steps.
        for (float t = 0; t < seconds && !done(); t += 0.5f) play.Run("wait 0.5");
        Assert.True(done());
    }

    static string Text(string name) { return Play.Get<UILabel>(name).text; }
    static int Money { get { return TempLevelController.runtime.Money; } }
    static int Mobs { get { return TempLevelController.runtime.mobs.Count(m => m != null); } }
    /// <summary>
    /// Counts the cells whose path overlay is active, which is the previewed enemy path.
    /// </summary>
    static int PathCells { get { return FillGrid.runtime.GetComponentsInChildren<Cell>().Count(c => c.PathView.activeSelf); } }
    static void NoErrors() { Assert.Equal("", Play.Errors); }

    [Fact]
    public void EnteringALevelBuildsTheBoardShowsTheHudAndPreviewsThePathUntilTheStart()
    {
        using (var play = Enter(1))
        {
            Assert.Equal("1", Application.loadedLevelName);
            // Level 1 has 400 cells and opens with 20 lives, 100 gold and 2 waves.
            Assert.Equal(400, FillGrid.runtime.GetComponentsInChildren<Cell>().Length);
            Assert.Equal(new[] { "20", "100", "0/2" }, new[] { Text("Lives"), Text("Money"), Text("Waves") });
            Assert.NotEqual(0, PathCells);
            Assert.NotNull(Play.Find("Archer"));
            play.Run("click btnStartWave", "wait 1");
            // Starting the first wave hides the path preview.
            Assert.Equal(0, PathCells);
            Assert.Equal("1/2", Text("Waves"));
            NoErrors();
        }
    }

    [Fact]
    public void TheMarkerStartsTheFirstWaveAndCallsTheNextEarlyForAGoldBonus()
    {
        using (var play = Enter(1))
        {
            play.Run("click btnStartWave", "wait 2.5");
            float fill = Play.Get<UIFilledSprite>("fill").fillAmount;
            // The bonus comes from the timer's fill: at fill 0.5 it is (int)(20 * 0.5) + 1 = 11
            // gold, and at fill 0 it would be 21, so an earlier call pays more.
            int bonus = (int)(20 * (1 - fill)) + 1, before = Money;
            play.Run("click btnStartWave");
            Assert.Equal(before + bonus, Money);
            // A gold effect in the GameWindow shows the same amount with a plus sign.
            Assert.Contains(Play.Find("GameWindow").GetComponentsInChildren<AddGoldEffectController>(), e => e.Price.text == "+" + bonus);
            play.Run("wait 0.1");
            Assert.Equal("2/2", Text("Waves"));
            NoErrors();
        }
    }

    [Fact]
    public void WavesSpawnAtTheirDelaysAndAnEnemyAtTheExitCostsALifeButPaysNoGold()
    {
        using (var play = Enter(1))
        {
            // Traced timings for level 1: one enemy by 1.9 s, two by 2.1 s, and the second wave
            // begins between 7.9 s and 8.1 s.
            play.Run("click btnStartWave", "wait 1.9");
            Assert.Equal(1, Mobs);
            play.Run("wait 0.2");
            Assert.Equal(2, Mobs);
            play.Run("wait 5.8");
            Assert.Equal("1/2", Text("Waves"));
            play.Run("wait 0.2");
            Assert.Equal("2/2", Text("Waves"));
            var bear = TempLevelController.runtime.mobs.Single(m => m != null && m.name == "Bear");
            // Both start at -1. atExit records the gold when the bear reaches the exit, and paid
            // is the change in gold from then until its death, which must be 0.
            int atExit = -1, paid = -1;
            bear.moveObject.targetReached += t => atExit = Money;
            bear.deathEvent += (t, s) => paid = Money - atExit;
            // Unity's null check turns true once the bear object is destroyed.
            Until(play, () => bear == null);
            Assert.Equal(19, TempLevelController.runtime.lives);
            Assert.Equal("19", Text("Lives"));
            Assert.Contains(Play.Find("GameWindow").GetComponentsInChildren<MinusLiveEffectController>(), e => e.Price.text == "-1");
            Assert.Equal(0, paid);
            NoErrors();
        }
    }

    [Fact]
    public void WinningShowsStarsGoldAndAnItemOpensTheNextLevelAndRetryReloads()
    {
        using (var play = Enter(1, "Normal", "levelToPlay=1"))
        {
            // Item 1 may already be owned, so the reward is checked as exactly one more.
            int items = ItemsKeeper.runtime.buyedItems.Count(i => i == 1);
            play.Run("click btnStartWave");
            Until(play, () => Play.Find("WinWindow") != null);
            play.Run("wait 2");
            Assert.Equal(3, new[] { "Star1", "Star2", "Star3" }.Count(s => Play.Find("Stars/" + s) != null));
            Assert.Equal("100", Text("Reward/Gold"));
            Assert.Equal(items + 1, ItemsKeeper.runtime.buyedItems.Count(i => i == 1));
            Assert.Equal("Item_1", Play.Get<UISprite>("Reward/Item1").spriteName);
            // Winning level 1 raises levelToPlay from 1 to 2 and saves 3 stars.
            Assert.Equal(2, PlayerPrefs.GetInt("levelToPlay"));
            Assert.Equal(3, PlayerPrefs.GetInt("Level_1_stars"));
            var stars = Play.Get<StarsController>("Stars");
            // Counts 0 and 4 lie outside the three star objects, and the final NoErrors requires
            // they log nothing.
            stars.ActivateStars(0);
            stars.ActivateStars(4);
            play.Run("click btnRetry", "wait 2");
            Assert.Equal("0/2", Text("Waves"));
            Assert.Null(Play.Find("WinWindow"));
            NoErrors();
        }
    }

    [Fact]
    public void LosingTheLastLifeShowsATipAndMainMenuGoesToTheHeroShop()
    {
        // The extra keys record level 1 as done in Normal and Unique with 3 stars before OneLife
        // is chosen, and that mode starts with 1 life.
        using (var play = Enter(1, "OneLife", "Level_1_mode_Normal=1", "Level_1_mode_Unique=1", "Level_1_stars=3"))
        {
            Assert.Equal("1", Text("Lives"));
            play.Run("click btnStartWave");
            Until(play, () => Play.Find("LooseWindow") != null);
            Assert.Equal("0", Text("Lives"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Traps on the road hit every enemy that steps on them.", Text("Tip"));
            play.Run("click btnMainMenu", "wait 2");
            // Main menu from the lose window loads HeroShop.
            Assert.Equal("HeroShop", Application.loadedLevelName);
            NoErrors();
        }
    }

    [Fact]
    public void GoingToTheBackgroundPausesTheLevelAndSchedulesRemindersOnce()
    {
        using (var play = Enter(1))
        {
            // The pause command takes the app to the background, which schedules a reminder.
            play.Run("click btnStartWave", "pause");
            var reminder = EtceteraAndroid.scheduled.First();
            play.Run("pause");
            // A second pause without a resume keeps the same reminder, while a pause after a
            // resume replaces it.
            Assert.Same(reminder, EtceteraAndroid.scheduled.First());
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Play.Get<AudioSource>("Game_Music_0").isPlaying);
            play.Run("resume", "pause");
            Assert.NotSame(reminder, EtceteraAndroid.scheduled.First());
            play.Run("resume");
            Assert.True(Play.Get<AudioSource>("Game_Music_0").isPlaying);
            // Resuming from the background restarts the music but leaves timeScale at 0, so the
            // level stays paused.
            Assert.Equal(0f, Time.timeScale);
            NoErrors();
        }
    }

    [Fact]
    public void PauseResumesRestartsAndExitsAndTheSpeedButtonSwitches()
    {
        using (var play = Enter(1))
        {
            play.Run("click btnStartWave", "click FastGame");
            // FastGame sets timeScale to 1.8, and closing the pause window restores that speed
            // rather than 1.
            Assert.Equal(1.8f, Time.timeScale);
            play.Run("click btnPause");
            Assert.NotNull(Play.Find("PauseWindow"));
            Assert.Equal(0f, Time.timeScale);
            play.Run("click btnResume");
            Assert.Null(Play.Find("PauseWindow"));
            Assert.Equal(1.8f, Time.timeScale);
            // A second FastGame click leaves fast mode, and the Back key opens the pause window; a
            // second Back closes it at timeScale 1.
            play.Run("click FastGame", "back");
            Assert.NotNull(Play.Find("PauseWindow"));
            play.Run("back");
            Assert.Equal(1f, Time.timeScale);
            play.Run("click btnPause", "click btnRestart", "wait 2");
            Assert.Equal(new[] { "1", "0/2" }, new[] { Application.loadedLevelName, Text("Waves") });
            play.Run("click btnPause", "click btnExit", "wait 2");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            NoErrors();
        }
    }

    [Fact]
    public void EachWaveRecordsACheckpointAndALevelLoadedAtItResumesThere()
    {
        using (var play = Enter(2))
        {
            // The gate on Cell_11_11 is repaired before the start, so the checkpoint should record
            // it as closed.
            play.Run("tap Cell_11_11", "click btnRepairGate", "click btnApprove", "click btnStartWave");
            Until(play, () => SpawnController.runtime.curWave == 1);
            Checkpoint cp = SpawnController.runtime.curCheckpoint;
            // The automatic checkpoint is named #temp and holds wave 1 of level 2.
            Assert.Equal(new object[] { "#temp", 1, 2, true }, new object[] { cp.name, cp.waveNum, cp.level, cp.gates.Single().isClosed });
            Assert.Single(cp.spawnCrystals);
            // Applied directly, without the editor; the reload restores the waves, lives, money,
            // gate and crystal from the checkpoint.
            CheckpointsKeeper.applyCheckpoint(cp);
            play.Run("wait 1");
            Assert.Equal(new[] { "1/3", cp.lives.ToString(), cp.money.ToString() }, new[] { Text("Waves"), Text("Lives"), Text("Money") });
            Assert.True(TempLevelController.runtime.gates.Single().isClosed);
            Assert.Single(TempLevelController.runtime.spawnCrystals);
            play.Run("click btnStartWave", "wait 0.1");
            Assert.Equal("2/3", Text("Waves"));
            NoErrors();
        }
    }

    [Fact]
    public void ASpawnCrystalWakesAtItsWaveSpawnsEverFasterAndCanBeDestroyed()
    {
        using (var play = Enter(2))
        {
            SpawnCrystal crystal = TempLevelController.runtime.spawnCrystals.Single();
            play.Run("click btnStartWave", "wait 5");
            // Five seconds into the first wave the crystal is still idle. It first spawns during
            // curWave 1, after which its delay is below the configured start delay.
            Assert.False(crystal.isWorking);
            Until(play, () => crystal.spawnedMobsCount > 0, 30);
            Assert.Equal(1, SpawnController.runtime.curWave);
            Assert.True(crystal.curSpawnDelay < crystal.info.startDelay);
            // Once destroyed, the crystal also leaves the runtime list.
            Until(play, () => crystal == null, 30);
            Assert.Empty(TempLevelController.runtime.spawnCrystals);
            NoErrors();
        }
    }

    [Fact]
    public void TheFirstSightOfAnEnemyLightsTheNewMobButtonAndItsCard()
    {
        using (var play = Enter(1))
        {
            // The button is absent before any enemy has been seen.
            Assert.Null(Play.Find("btnNewMob"));
            play.Run("click btnStartWave", "wait 0.5", "click btnNewMob");
            Assert.Equal(new[] { "Goblin thief", "19", "5" }, new[] { Text("NewMob/Name"), Text("NewMob/Hp"), Text("NewMob/Damage") });
            Assert.Contains("GoblinThief", GlobalDataKeeper.shownMobs);
            // After the GoblinThief card is shown, the type is recorded in shownMobs and the
            // button goes away.
            Assert.Null(Play.Find("btnNewMob"));
            NoErrors();
        }
    }

    [Fact]
    public void TheFirstLevelTutorialRunsToItsEndAndIsRemembered()
    {
        // With no saved keys, the level 1 tutorial starts on entry.
        using (var play = Play.Returning())
        {
            play.Run("click Play", "wait 2", "click LevelButton_01", "click Start", "wait 1");
            Assert.Equal("Enemies are marching on the town! Let me show you how to defend it.", Text("Tutorial/Info/Text"));
            // Seven Next clicks reach the trap step, during which a wave cannot be started.
            for (int i = 0; i < 7; i++) play.Run("click btnNext");
            Assert.False(RuntimeGDK.runtime.isCanActiveWave);
            play.Run("tap Cell_7_14", "click btnTrap", "click btnApprove", "tap Cell_5_7", "click btnTrap", "click btnApprove");
            Assert.Equal(2, TempLevelController.runtime.traps.Count);
            play.Run("click btnNext", "drag Archer Cell_8_11", "click btnStartWave");
            // The tutorial waits for the wave to bring up the Potions panel, then the potion is
            // dragged onto the archer.
            Until(play, () => Play.Find("Potions") != null, 20);
            play.Run("click btnNext", "drag Potion1 Archer", "click btnNext");
            Assert.Null(Play.Find("Tutorial"));
            Assert.True(PlayerPrefsX.GetBool("TutorLevel1"));
            Assert.Equal(FillGrid.runtime.cells[10, 7].GetComponent<Cell>(), Play.Find("Archer").GetComponent<MovingObject>().CurrentCell);
            NoErrors();
        }
    }

    [Fact]
    public void EnemiesFindAnOrthogonalPathToTheExitAndNoneWhenTheRoadIsBlocked()
    {
        using (var play = Enter(1))
        {
            // InitCells rebuilds the grid so each search starts from the level's own walkability.
            FillGrid.runtime.InitCells();
            var path = FillGrid.runtime.jps.FindPath(4, 0, 11, 18, FillGrid.runtime.grid, "Enemy", false, false, true);
            Assert.Equal(new Vector2(11, 18), path.Last());
            // Each node is paired with the next, and the pair must share an x or a y, so no step
            // is diagonal.
            Assert.All(path.Zip(path.Skip(1), (a, b) => a.x == b.x || a.y == b.y), Assert.True);
            FillGrid.runtime.InitCells();
            // Blocking node (6, 12) alone leaves no route, and the search returns an empty path.
            FillGrid.runtime.grid.GetNodeAt(6, 12).IsWalkable = false;
            Assert.Empty(FillGrid.runtime.jps.FindPath(4, 0, 11, 18, FillGrid.runtime.grid, "Enemy", false, false, true));
        }
    }

    [Fact]
    public void StarsCountTheLivesLeft()
    {
        using (var play = Enter(1))
        {
            // wasEnded is private, so reflection resets it to false before each WinGame call.
            var ended = typeof(GameWindow).GetField("wasEnded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // With 20 starting lives, 18 gives 3 stars, 17 and 10 give 2, and 9 gives 1.
            foreach (var (lives, stars) in new[] { (18, 3), (17, 2), (10, 2), (9, 1) })
            {
                TempLevelController.runtime.lives = lives;
                ended.SetValue(GameWindow.runtime, false);
                GameWindow.runtime.WinGame();
                Assert.Equal(stars, GameWindow.runtime.gainedStars);
            }
        }
    }

    [Fact]
    public void PinchingTheBoardZoomsTheCameraBetweenItsLimits()
    {
        using (var play = Enter(1))
        {
            Transform camera = Camera.main.transform;
            float start = camera.position.y;
            play.Run("pinch Cell_10_10 apart");
            // Pinching apart lowers the camera to somewhere between height 450 and one unit below
            // the start.
            Assert.InRange(camera.position.y, 450, start - 1);
            play.Run("pinch Cell_10_10 together", "pinch Cell_10_10 together");
            // Two pinches together bring the height back to the start within two decimals, so
            // zooming out stops at the start height.
            Assert.Equal(start, camera.position.y, 2);
            NoErrors();
        }
    }

    [Fact]
    public void ATapIsToldApartFromADragPerFingerAndACanceledTouchLeavesNoTrace()
    {
        using (var play = Enter(1))
        {
            var taps = new System.Collections.Generic.List<Vector2>();
            SingleTouchController.runtime.event_touchEnded_nonMoved += (s, e) => taps.Add(e.curTouchPos);
            Vector2 a = Driver.ScreenPoint(Play.Find("Cell_10_10")), b = Driver.ScreenPoint(Play.Find("Cell_12_12")), c = a + new Vector2(0, 40);
            // The first finger drags while a second finger taps; each frame lists the fingers in order.
            Touch(0, TouchPhase.Began, a);
            Touch(0, TouchPhase.Moved, c);
            Touch(0, TouchPhase.Stationary, c, 1, TouchPhase.Began, b);
            Touch(0, TouchPhase.Stationary, c, 1, TouchPhase.Ended, b);
            Touch(0, TouchPhase.Ended, c);
            // Only the second finger, which began and ended without moving, is reported as a tap
            // at b.
            Assert.Equal(new[] { b }, taps);
            // A drag the system cancels, then a tap.
            Touch(0, TouchPhase.Began, a);
            Touch(0, TouchPhase.Moved, c);
            Touch(0, TouchPhase.Canceled, c);
            // After a cancel, wasMoved holds nothing, so the following tap at b is reported.
            Assert.Empty(SingleTouchController.runtime.wasMoved);
            Touch(0, TouchPhase.Began, b);
            Touch(0, TouchPhase.Ended, b);
            Assert.Equal(new[] { b, b }, taps);
            NoErrors();
        }
    }

    /// <summary>One frame with the given touches: a finger, its phase and its point, for one or two fingers.</summary>
    static void Touch(int finger, TouchPhase phase, Vector2 at, int finger2 = -1, TouchPhase phase2 = TouchPhase.Began, Vector2 at2 = new Vector2())
    {
        // The last argument is true only for a one-finger frame. Host.Frame runs after all of the
        // frame's touches are queued.
        Input.QueueTouch(finger, phase, at, finger2 < 0);
        if (finger2 >= 0) Input.QueueTouch(finger2, phase2, at2);
        Host.Frame();
    }

    [Fact]
    public void ARewardWithNothingToPickGivesNoItem()
    {
        // This needs no level or Play session. An item reward with nothing set makes
        // getRewardItemId return -1.
        var rewards = new LevelRewards();
        rewards.itemsRewards.Add(new ItemLevelReward());
        Assert.Equal(-1, rewards.getRewardItemId());
    }
}
