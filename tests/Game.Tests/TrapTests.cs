/*
 * Tests the level's traps, gates and barricade by driving the game through UI commands and then
 * reading back runtime state. Enter starts a run with saved progress and bought upgrades. Until
 * polls game time in 0.1 s steps. The small helpers look up cells, traps, mobs and menu buttons.
 * Helper pairs grid coordinates with cell names one higher on each axis, so Cell(5,5) is tapped as
 * Cell_6_6 and the gate at (13,15) as Cell_14_16. Money checks assume the run starts with 200,
 * since building a 30 stake leaves 170.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Level 4: plain platforms at (5,5) and (2,3) (kick cells (2,1) base, (2,5) open), a splash one at
// (8,5), snares and kegs down the road, the gate at (13,15), the barricade at (12,16) beside it.
public class TrapTests
{
    /// <summary>Enters a level with every trap upgrade but the spring (unless asked) and stakes at step 2.</summary>
    static Play Enter(int level = 4, string mode = "Normal", bool spring = false)
    {
        // Starts from saved settings that mark the tutorials and earlier progress as done, so the
        // level buttons can be reached.
        var play = Play.Returning("TutorLevel1=1", "TutorLevel2=1", "TutorLevel3=1", "levelToPlay=4", "Level_1_mode_Normal=1", "Level_1_mode_OneLife=1", "Level_1_stars=3");
        // boughtUpgrades and boughtUpgradesSteps are parallel lists, so each added upgrade also
        // gets a step at the same index; upgrade 12 is added only when spring is asked for.
        foreach (int u in new[] { 10, 11, 13, 16, 17 }.Concat(spring ? new[] { 12 } : new int[0])) { GlobalDataKeeper.boughtUpgrades.Add(u); GlobalDataKeeper.boughtUpgradesSteps.Add(1); }
        // Upgrade 9 must already be in boughtUpgrades from the saved state; otherwise IndexOf
        // gives -1 and the list indexer throws.
        GlobalDataKeeper.boughtUpgradesSteps[GlobalDataKeeper.boughtUpgrades.IndexOf(9)] = 2;
        // The level button name is built from the level number, so level 4 clicks LevelButton_04.
        play.Run("click Play", "wait 2", "click LevelButton_0" + level, "click " + mode, "click Start", "wait 1");
        return play;
    }

    /// <summary>
    /// Polls done in steps of 0.1 s of game time, for up to seconds (600 steps at the default 60).
    /// The final assert turns a timeout into a test failure instead of a silent pass.
    /// </summary>
    static void Until(Play play, Func<bool> done, float seconds = 60)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f) play.Run("wait 0.1");
        Assert.True(done());
    }

    static int Money { get { return TempLevelController.runtime.Money; } }
    static Cell Cell(int x, int y) { return FillGrid.runtime.grid.GetNodeAt(x, y).nodeCell; }
    static BaseTrap Trap(int x, int y) { return Cell(x, y).trap.GetComponent<BaseTrap>(); }
    /// <summary>
    /// The null check skips mobs that Unity has destroyed; the result is null when no mob has that
    /// name.
    /// </summary>
    static MovingTurret Mob(string name) { return TempLevelController.runtime.mobs.FirstOrDefault(m => m != null && m.name == name); }
    /// <summary>
    /// Returns an empty name while the mob stands on no cell, so the comparisons inside Until never
    /// dereference null.
    /// </summary>
    static string At(MovingTurret m) { return m.moveObject.CurrentCell == null ? "" : m.moveObject.CurrentCell.name; }
    /// <summary>
    /// Reads buttons 1 to 4 of a menu and skips any that are absent. Each entry is the sprite name,
    /// with " locked" added when the button is locked, e.g. "Spring_1 locked".
    /// </summary>
    static string[] Buttons(string menu) { return Enumerable.Range(1, 4).Select(i => Driver.Find(menu + i + "/btnTrap")).Where(b => b != null).Select(b => b.GetComponent<BtnTrap>().background.spriteName + (b.GetComponent<BtnTrap>().SetButtonLock ? " locked" : "")).ToArray(); }
    /// <summary>The player's commands to build from the given button of a cell's menu.</summary>
    static string B(string cell, string slot) { return "tap " + cell + "|click " + slot + "/btnTrap|click btnApprove"; }
    /// <summary>
    /// Joins and then splits on '|', so the multi-command strings from B expand into separate
    /// commands.
    /// </summary>
    static void Run(Play play, params string[] commands) { play.Run(string.Join("|", commands).Split('|')); }
    /// <summary>
    /// The error text doubles as the assert message, so any logged errors show up in the failure.
    /// </summary>
    static void NoErrors() { Assert.True(Play.Errors == "", Play.Errors); }

    [Fact]
    public void TheBuildMenuListsTheModesTrapsApprovingBuildsOrUpgradesAndATooDearTrapIsRefused()
    {
        using (var play = Enter())
        {
            play.Run("tap Cell_6_6");
            Assert.Equal(new[] { "StakesWood_1", "SlowMetal_1", "Spring_1 locked", "DisableFlySaw_1" }, Buttons("TrapMenu/Slot"));
            play.Run("click Slot1/btnTrap", "click btnApprove");
            // Stakes cost 30: money drops from 200 to 170, the label shows the same value, and the
            // cell records 30 as its price.
            Assert.Equal(new object[] { 170, "170", 30, "StakesWood_1(Clone)" }, new object[] { Money, Play.Get<UILabel>("Money").text, Cell(5, 5).trapPrice, Cell(5, 5).trap.name });
            play.Run("tap Cell_6_6");
            Assert.Equal(new[] { "StakesMetal_1", "Saw_1" }, Buttons("TrapUpgradeMenu/Up"));
            play.Run("click Up1/btnTrap", "click btnApprove", "wait 0.1");
            // The upgrade costs 50 (170 to 120), and the cell price adds up to 80. The trap is
            // replaced rather than stacked, so exactly one trap sits on the cell.
            Assert.Equal(new object[] { 120, 80, "StakesMetal_1(Clone)", 1 }, new object[] { Money, Cell(5, 5).trapPrice, Cell(5, 5).trap.name, TempLevelController.runtime.traps.Count(t => t != null && t.curCell == Cell(5, 5)) });
            play.Run("tap Cell_9_6");
            // A trap the player can't afford is shown dimmed at alpha 0.5 in the menu.
            Assert.Equal(0.5f, Play.Get<UISprite>("Slot3/btnTrap/Background").alpha);
            // Clicking the dimmed button offers no approval. Instead it plays the money panel
            // animation and shows the trap description, and money stays at 120.
            play.Run("click Slot3/btnTrap");
            Assert.Null(Play.Find("btnApprove"));
            Assert.True(Play.Get<Animation>("MoneyPanel").isPlaying);
            Assert.Equal("Hammer I", Play.Get<UILabel>("TrapDesc/Name").text);
            Assert.Equal(120, Money);
            NoErrors();
        }
        // Having bought the spring isn't enough: on level 1 in Unique mode, only the first slot is
        // unlocked.
        using (var play = Enter(1, "Unique", true))
        {
            play.Run("tap Cell_7_14");
            Assert.Equal(new[] { "StakesWood_1", "SlowMetal_1 locked", "Spring_1 locked", "DisableFlySaw_1 locked" }, Buttons("TrapMenu/Slot"));
        }
    }

    [Fact]
    public void SlowDisableFlyAndSawTrapsWorkOnWhatIsInTheirRange()
    {
        using (var play = Enter())
        {
            Run(play, B("Cell_6_6", "Slot2"), B("Cell_9_6", "Slot2"), B("Cell_3_4", "Slot4"));
            play.Run("click btnStartWave", "wait 1.5");
            var bear = Mob("Bear");
            Until(play, () => At(bear) == "Cell_6_6");
            // On the slowing trap the bear moves at 24 instead of its normal 40, and slowing alone
            // adds no DisableFlyBuff.
            Assert.Equal(24f, bear.moveObject.speed);
            Assert.Null(bear.GetComponent<DisableFlyBuff>());
            Until(play, () => At(bear) == "Cell_9_6");
            // Damage is checked as a drop over 0.2 s rather than as an exact amount.
            float h = bear.health;
            play.Run("wait 0.2");
            Assert.True(bear.health < h);
            // The slow has to wear off within 5 s after the bear leaves the trap.
            Until(play, () => bear.moveObject.speed == 40, 5);
            play.Run("click btnStartWave", "wait 1.5");
            var demon = Mob("Demonessa");
            Until(play, () => demon.GetComponent<DisableFlyBuff>() != null);
            // Waits one step after the buff appears, so that it has taken effect before the flags
            // are read.
            play.Run("wait 0.1");
            Assert.False(demon.moveObject.isCanFly);
            Assert.Equal(48f, demon.moveObject.speed);
            // Flight has to return within 10 s once the buff ends.
            Until(play, () => demon.moveObject.isCanFly, 10);
            NoErrors();
        }
    }

    [Fact]
    public void TheSpringThrowsEnemiesToTheChosenKickCellAndTheHammerStunsThem()
    {
        using (var play = Enter(spring: true))
        {
            Run(play, B("Cell_3_4", "Slot3"), B("Cell_9_6", "Slot3"));
            // The first kick choice is dropped by tapping an unrelated cell; the second one leaves
            // the game waiting for a kick cell.
            play.Run("tap Cell_3_4", "click btnChooseKick", "click btnApprove", "tap Cell_10_10", "tap Cell_3_4", "click btnChooseKick", "click btnApprove");
            Assert.True(TouchHandler.runtime.isChooseKickCell);
            // Tapping Cell_3_6 picks grid cell (2,5) as the target, and tapping elsewhere ends the
            // choice. The cell's kick list then reads Open, Base.
            play.Run("tap Cell_3_6", "tap Cell_10_10");
            Assert.Equal(new[] { KickTypes.Open, KickTypes.Base }, Cell(2, 3).kickTypes);
            play.Run("click btnStartWave", "wait 1.5");
            var bear = Mob("Bear");
            Until(play, () => bear.moveObject.isThrowed);
            // The throw has to land within 3 s, on the chosen kick cell.
            Until(play, () => !bear.moveObject.isThrowed, 3);
            Assert.Equal("Cell_3_6", At(bear));
            Until(play, () => bear.GetComponent<StunBuff>() != null);
            play.Run("wait 0.1");
            Assert.True(bear.moveObject.Block);
            // By the time the hammer's stun blocks movement, the bear has lost 45 of its 250
            // health.
            Assert.Equal(205f, bear.health);
            NoErrors();
        }
    }

    [Fact]
    public void TheReaperThrowsBurstingBladesSnaresAndPowderFireOnceAndTheBigSnareWindsItselfUp()
    {
        using (var play = Enter())
        {
            BaseTrap snare = Trap(10, 7), big = Trap(10, 11), powder = Trap(10, 13);
            // The level's preplaced snare starts fired and locked, while the big snare and the
            // powder trap start armed.
            Assert.True(snare.wasActivated && snare.isLockActivated && !big.wasActivated && !powder.wasActivated);
            Run(play, B("Cell_9_6", "Slot1"), B("Cell_9_6", "Up1"), "click btnStartWave", "wait 1.5");
            var bear = Mob("Bear");
            // Waits for a projectile to exist before waiting on the first hit.
            Until(play, () => UnityEngine.Object.FindObjectsOfType(typeof(BaseBullet)).Length > 0);
            Until(play, () => bear.health < 250, 2);
            // The first hit takes 25 (250 to 225).
            Assert.Equal(225f, bear.health);
            Until(play, () => At(bear) == "Cell_11_10");
            float h = bear.health;
            Until(play, () => bear.health < h);
            // After Cell_11_10, the next hit takes exactly 80.
            Assert.Equal(h - 80, bear.health);
            Until(play, () => powder.wasActivated);
            // When the powder fires, the total loss reaches 140, so the powder dealt 60. Once
            // fired, it fades to alpha 0.5.
            Assert.Equal(h - 140, bear.health);
            Assert.Equal(0.5f, powder.GetComponent<MeshRenderer>().material.color.a);
            // The big snare rearms itself within 6 s, while the powder and the small snare stay
            // fired.
            Until(play, () => !big.wasActivated, 6);
            Assert.True(powder.wasActivated && snare.wasActivated);
            NoErrors();
        }
    }

    [Fact]
    public void SellAsksInAPausedPopupAndRepairAndReloadCostTheirPrices()
    {
        using (var play = Enter())
        {
            Run(play, B("Cell_6_6", "Slot1"), "tap Cell_6_6", "click btnSell", "click btnApprove");
            Assert.Equal("Sell this trap?", Play.Get<UILabel>("WindowPopup/Text").text);
            // Selling asks in a popup that pauses the game at time scale 0.
            Assert.Equal(0f, Time.timeScale);
            play.Run("click Left");
            // Confirming with Left refunds 24 of the 30 paid (170 to 194) and resets time to 1. It
            // also empties the cell, zeroes its price and shows the platform again.
            Assert.Equal(new object[] { 194, 1f, null, 0 }, new object[] { Money, Time.timeScale, Cell(5, 5).trap, Cell(5, 5).trapPrice });
            Assert.True(Cell(5, 5).trapPlatform.activeSelf);
            play.Run("tap Cell_11_8");
            // Cell_11_8 is the preplaced snare at grid (10,7); reloading it costs 15 (194 to 179).
            Assert.Equal("15", Play.Get<UILabel>("btnReload/Price").text);
            play.Run("click btnReload", "click btnApprove");
            Assert.Equal(179, Money);
            Assert.False(Trap(10, 7).wasActivated || Trap(10, 7).isLockActivated);
            // Rebuilding stakes costs 30 (179 to 149), and repair then costs 10 (149 to 139).
            Run(play, B("Cell_6_6", "Slot1"));
            Trap(5, 5).Break();
            play.Run("tap Cell_6_6");
            Assert.Equal("10", Play.Get<UILabel>("btnRepair/Price").text);
            play.Run("click btnRepair", "click btnApprove");
            Assert.Equal(139, Money);
            Assert.False(Trap(5, 5).isBroken);
            NoErrors();
        }
    }

    [Fact]
    public void TheGateMenuRepairsOpensAndClosesTheGateAndAKilledGateOpensBroken()
    {
        using (var play = Enter())
        {
            Gate gate = TempLevelController.runtime.gates.Single();
            // The level's single gate starts broken and open, so its menu offers repair but no
            // open button.
            Assert.True(gate.isBroken && !gate.isClosed);
            play.Run("tap Cell_14_16");
            Assert.Equal("20", Play.Get<UILabel>("btnRepairGate/Price").text);
            Assert.Null(Play.Find("btnOpenGate"));
            play.Run("click btnRepairGate", "click btnApprove");
            // Repair costs 20 (200 to 180). It closes the gate and blocks the gate's path node at
            // (13,15).
            Assert.Equal(new object[] { 180, true, false, true }, new object[] { Money, gate.isClosed, gate.isBroken, Cell(13, 15).node.IsBlocked });
            play.Run("tap Cell_14_16", "click btnOpenGate");
            Assert.False(gate.isClosed || Cell(13, 15).node.IsBlocked);
            play.Run("tap Cell_14_16", "click btnLockGate");
            Assert.True(gate.isClosed);
            // Starts three waves with waits between them, so that enemies reach and attack the
            // closed gate.
            play.Run("click btnStartWave", "wait 4.5", "click btnStartWave", "wait 2.5", "click btnStartWave");
            Until(play, () => gate.GetComponent<MovingTurret>().health < 200, 40);
            play.Run("wait 0.1");
            // The gate's health bar becomes visible once it has taken damage.
            Assert.True(gate.GetComponent<MovingTurret>().healthbar.renderer.enabled);
            // A killed gate ends up open and broken, and its node is no longer blocked.
            Until(play, () => !gate.isClosed, 40);
            Assert.True(gate.isBroken);
            Assert.False(Cell(13, 15).node.IsBlocked);
            NoErrors();
        }
    }

    [Fact]
    public void TheGateMenuKeepsTheLevelsRepairAndOpenRulesFromFrameToFrame()
    {
        using (var play = Enter())
        {
            Gate gate = TempLevelController.runtime.gates.Single();
            // The rule flags are changed while the level runs; the menu has to follow them within
            // one frame.
            RuntimeGDK.runtime.isGatesCanRepair = false;
            play.Run("tap Cell_14_16", "wait 0.1");
            Assert.True(gate.isBroken);
            Assert.Null(Play.Find("btnRepairGate"));
            RuntimeGDK.runtime.isGatesCanRepair = true;
            // Tapping another cell closes the gate menu first, so that it reopens with the repair
            // button.
            play.Run("tap Cell_10_10", "tap Cell_14_16", "click btnRepairGate", "click btnApprove");
            Assert.True(gate.isClosed);
            RuntimeGDK.runtime.isGatesActive = false;
            // Opens the gate menu directly, to check that an inactive gate hides the open button.
            GameWindow.runtime.OpenGateGameMenu(gate.transform);
            play.Run("wait 0.1");
            Assert.Null(Play.Find("btnOpenGate"));
            NoErrors();
        }
    }

    [Fact]
    public void ASecondTrapKeeperOrStuffContainerLeavesTheLevelsOwnInPlace()
    {
        using (var play = Enter())
        {
            TrapKeeper keeper = TrapKeeper.runtime;
            StuffContainer container = StuffContainer.runtime;
            // Extra copies of the keeper and the container are spawned. The runtime references
            // must stay on the level's own instances, and building must still work.
            UnityEngine.Object.Instantiate(keeper.gameObject);
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Stuff/StuffContainer"));
            play.Run("wait 0.1");
            Assert.Same(keeper, TrapKeeper.runtime);
            Assert.Same(container, StuffContainer.runtime);
            Run(play, B("Cell_6_6", "Slot1"));
            Assert.Equal("StakesWood_1(Clone)", Cell(5, 5).trap.name);
            NoErrors();
        }
    }

    [Fact]
    public void EnemiesBreakingThroughSmashTheBarricadeWhichFreesItsCellAndPlatform()
    {
        using (var play = Enter())
        {
            // Closing the gate first forces enemies toward the barricade.
            play.Run("tap Cell_14_16", "click btnRepairGate", "click btnApprove", "click btnStartWave", "wait 1.5");
            var wall = TempLevelController.runtime.barricades.Single().source.GetComponent<MovingTurret>();
            Assert.False(Cell(12, 16).node.IsWalkable);
            Until(play, () => wall.health < 30);
            Assert.True(Mob("Bear").canAttackWalls);
            // The comparison with null succeeds once Unity destroys the barricade.
            Until(play, () => wall == null);
            play.Run("wait 0.1");
            Assert.True(Cell(12, 16).node.IsWalkable);
            // A mob reaching Cell_14_17 shows the way past the barricade cell is open.
            Until(play, () => TempLevelController.runtime.mobs.Any(m => m != null && At(m) == "Cell_14_17"), 10);
            play.Run("tap Cell_13_17");
            // The freed barricade cell now offers the normal build menu.
            Assert.Equal("StakesWood_1", Buttons("TrapMenu/Slot")[0]);
            NoErrors();
        }
    }

    [Fact]
    public void IronStakesHitCriticallyAndStunKillsShowGoldAndBarsFollowHealthAndReload()
    {
        using (var play = Enter())
        {
            Run(play, B("Cell_6_6", "Slot1"), B("Cell_6_6", "Up1"), "click btnStartWave", "wait 1.5");
            var bear = Mob("Bear");
            // The bar offset is health/250 - 0.5, so full health gives 0.5 and 235 would give
            // 0.44.
            Assert.Equal(0.5f, bear.healthbar.targetOffset.x);
            Until(play, () => bear.health < 250);
            // Iron stakes hit for 15, or 30 on a critical.
            Assert.Contains(250 - bear.health, new[] { 15f, 30f });
            Assert.Equal(bear.health / 250 - 0.5f, bear.healthbar.targetOffset.x, 3);
            BaseTrap stakes = Trap(5, 5);
            // Forcing both chances to 1 makes the next hit critical (30) and stunning.
            stakes.critChance = stakes.stunChance = 1;
            float h = bear.health;
            Until(play, () => bear.health < h, 1);
            Assert.Equal(30f, h - bear.health);
            play.Run("wait 0.1");
            Assert.True(bear.GetComponent<StunBuff>() != null && bear.moveObject.Block);
            // Kill rewards show as a floating "+5" gold effect.
            Until(play, () => UnityEngine.Object.FindObjectsOfType(typeof(AddGoldEffectController)).Cast<AddGoldEffectController>().Any(e => e.Price.text == "+5"));
            var big = Trap(10, 11);
            Until(play, () => big.wasActivated);
            play.Run("wait 2.5");
            // About 2.5 s after the big snare fires, its reload bar offset is near 0 (checked to
            // one decimal).
            Assert.Equal(0f, big.reloadView.targetOffset.x, 1);
            Assert.NotNull(Play.Find("ReloadMarker(Clone)"));
            NoErrors();
        }
    }

    [Fact]
    public void SellPaysFourFifthsOfWhatTheCellCostOrHalfOnceBrokenOrFired()
    {
        using (var play = Enter())
        {
            Run(play, B("Cell_6_6", "Slot1"), B("Cell_6_6", "Up1"));
            BaseTrap trap = Trap(5, 5);
            // The cell cost 80 (30 + 50), and a whole, unfired trap sells for 4/5 of it, which is
            // 64.
            Assert.Equal(64, TempLevelController.runtime.GetSellPrice(trap));
            trap.isBroken = true;
            // A broken trap, or one that has fired, sells for half of 80, which is 40.
            Assert.Equal(40, TempLevelController.runtime.GetSellPrice(trap));
            trap.isBroken = false;
            trap.wasActivated = true;
            Assert.Equal(40, TempLevelController.runtime.GetSellPrice(trap));
        }
    }

    [Fact]
    public void ABrokenTrapStrikesNoMoreUntilRepairedAndAFiredSnareCatchesNoOneUntilReloaded()
    {
        using (var play = Enter())
        {
            Run(play, B("Cell_6_6", "Slot1"), "click btnStartWave", "wait 1.5");
            BaseTrap stakes = Trap(5, 5);
            // A break chance of 100 breaks the stakes on their first strike.
            stakes.breakChance = 100;
            var bear = Mob("Bear");
            Until(play, () => stakes.isBroken);
            // That single wooden hit took 20 (250 to 230), and the broken trap deals nothing more.
            Assert.Equal(230f, bear.health);
            Until(play, () => At(bear) == "Cell_7_6");
            Assert.Equal(230f, bear.health);
            Assert.NotNull(Play.Find("Broken(Clone)"));
            var snare = Trap(10, 7);
            Until(play, () => At(bear) == "Cell_11_9");
            // The snare at grid (10,7) was fired from the start, so the bear passes it without
            // losing health.
            Assert.Equal(230f, bear.health);
            Assert.True(snare.wasActivated);
        }
    }

    [Fact]
    public void AClosedGateBlocksItsCellSoEnemiesGoRoundOrBreakThrough()
    {
        using (var play = Enter())
        {
            var jps = FillGrid.runtime.jps;
            // Rebuilds the cell data before each search. The walls flag is a by-value copy inside
            // the lambda, so only the returned path is checked.
            Func<bool, System.Collections.Generic.List<Vector2>> path = walls => { FillGrid.runtime.InitCells(); return jps.FindPath(2, 0, 16, 15, FillGrid.runtime.grid, "Enemy", false, ref walls, true); };
            // With the gate open, the shortest path from (2,0) to (16,15) goes through the gate
            // cell.
            Assert.Contains(new Vector2(13, 15), path(false));
            play.Run("tap Cell_14_16", "click btnRepairGate", "click btnApprove");
            bool breakThrough = false;
            FillGrid.runtime.InitCells();
            Assert.Contains(new Vector2(13, 15), jps.FindPath(2, 0, 16, 15, FillGrid.runtime.grid, "Enemy", false, ref breakThrough, true));
            // With the gate closed, the path still runs through the gate, but the search reports
            // that it has to break through.
            Assert.True(breakThrough);
            // Unblocking the barricade's node opens a way round, so the path no longer uses the
            // gate cell.
            Cell(12, 16).node.IsBlocked = false;
            Assert.DoesNotContain(new Vector2(13, 15), path(false));
        }
    }
}
