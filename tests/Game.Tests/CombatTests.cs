/*
 * Level 3 combat tests. Each test starts a returning player from saved "key=value" entries, may
 * edit prefabs or static data before the level loads, and drives the game with play.Run commands
 * ("click", "tap", "drag", "wait" in seconds). Until then steps game time until a condition holds.
 * Results are checked as "x,y" cell strings, as stats rounded to three decimals, and by requiring
 * Play.Errors to stay empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>Level 3 with four heroes in a yard joined to the road (x 11) by an open gate at 12,9.</summary>
    static Play Enter(Action beforeLevel = null, params string[] saved)
    {
        // The saved entries come first and the test's own entries are appended after them, so a
        // test can add keys such as goldCount on top of these.
        var play = Play.Returning(new[] { "TutorLevel3=1", "levelToPlay=3", "default_items_was_added=1", "hero_slot_state_1=2", "hero_slot_hero_1=4",
            "hero_slot_state_2=2", "hero_slot_hero_2=2", "hero_slot_state_3=2", "hero_slot_hero_3=16" }.Concat(saved).ToArray());
        // beforeLevel runs after the returning start but before the clicks that load level 3, so
        // changes it makes to prefabs or static data are already in place when the level builds
        // its heroes.
        if (beforeLevel != null) beforeLevel();
        play.Run("click Play", "wait 2", "click LevelButton_03", "click Normal", "click Start", "wait 1");
        return play;
    }

    static void Until(Play play, Func<bool> done, float seconds = 60)
    {
        // Game time advances 0.1 s per step, so the default of 60 s allows about 600 steps. The
        // final Assert re-checks done, so a condition that never holds fails the test instead of
        // looping forever.
        for (float t = 0; t < seconds && !done(); t += 0.1f) play.Run("wait 0.1");
        Assert.True(done());
    }

    static MovingTurret Unit(string name) { return Play.Find(name).GetComponent<MovingTurret>(); }
    static BaseAttack Attack(string name) { return Unit(name).GetComponentInChildren<BaseAttack>(); }
    static string At(MovingTurret u) { return u.moveObject.CurrentCell.node.x + "," + u.moveObject.CurrentCell.node.y; }
    /// <summary>
    /// Entries equal to null are filtered out, so index and count checks see only mobs still in the
    /// level.
    /// </summary>
    static List<MovingTurret> Mobs { get { return TempLevelController.runtime.mobs.Where(m => m != null).ToList(); } }
    static int Money { get { return TempLevelController.runtime.Money; } }
    /// <summary>
    /// Rounding to three decimals lets float stats compare exactly, e.g. 0.75f * (1 - 0.7f) and
    /// 0.225 both become 0.225.
    /// </summary>
    static double[] R(params float[] v) { return v.Select(f => Math.Round(f, 3)).ToArray(); }
    /// <summary>
    /// Comparing with Assert.Equal instead of checking emptiness makes a failure print the logged
    /// error text.
    /// </summary>
    static void NoErrors() { Assert.Equal("", Play.Errors); }
    static Cell Cell(int x, int y) { return FillGrid.runtime.grid.GetNodeAt(x, y).nodeCell; }

    [Fact]
    public void HeroesEnterWithStatsUpgradesAndItemsWhoseBonusesDoNotPileUp()
    {
        using (var play = Enter(() =>
        {
            // Upgrades 5 to 8 are bought at step 1 each, and the Archer gets items 1 and 3 before
            // the level is built.
            GlobalDataKeeper.boughtUpgrades.AddRange(new[] { 5, 6, 7, 8 });
            GlobalDataKeeper.boughtUpgradesSteps.AddRange(new[] { 1, 1, 1, 1 });
            ItemsKeeper.runtime.equippedItems[HeroName.Archer] = new List<int> { 1, 3 };
            ItemsKeeper.runtime.ApplyItems();
        }))
        {
            MovingTurret archer = Unit("Archer"), knight = Unit("Knight");
            // Ordering the cell strings checks which four cells are taken, not which hero stands
            // on which. The order is string order, so "13,10" sorts before "13,8".
            Assert.Equal(new[] { "13,10", "13,8", "13,9", "14,9" }, new[] { "Archer", "Knight", "Barbarian", "Mage" }.Select(n => At(Unit(n))).OrderBy(s => s));
            Assert.Equal(R(71.5f, 38.5f, 77, 0.675f, 5), R(archer.maxHealth, Attack("Archer").damage, archer.Speed, Attack("Archer").delay, archer.regenPerSec));
            Assert.Equal(R(88, 22, 0.36f), R(knight.health, Attack("Knight").damage, Attack("Knight").delay));
            Assert.Equal(3, LevelDataKeeper.bonusGoldPer_5_Kill);
            // Restarting rebuilds the level. The bonus must still be 3 afterwards, so applying it
            // again on each start must not add to the earlier value.
            play.Run("click btnPause", "click btnRestart", "wait 2");
            Assert.Equal(3, LevelDataKeeper.bonusGoldPer_5_Kill);
            NoErrors();
        }
    }

    [Fact]
    public void TappedHeroesWalkAroundBlockedCellsThroughTheGateOrNextToABlockedCellAndDraggedOnesChaseEnemies()
    {
        using (var play = Enter())
        {
            MovingTurret knight = Unit("Knight"), archer = Unit("Archer");
            var walked = new List<string>();
            // Every cell the knight enters is recorded, so the test can show that its route passed
            // the gate cell 12,9.
            knight.moveObject.event_changeCell += t => walked.Add(At(t));
            play.Run("tap Knight", "tap Cell_12_6");
            // The tap aims at 12,6, but the knight must stop on 11,5 beside it.
            Until(play, () => At(knight) == "11,5" && !knight.moveObject.isMoving, 10);
            Assert.Contains("12,9", walked);
            play.Run("tap Knight", "tap Cell_11_4", "click btnStartWave");
            Until(play, () => !knight.moveObject.isMoving && Mobs.Count > 0, 10);
            Assert.Equal("11,3", At(knight));
            string home = At(archer);
            MovingTurret thief = Mobs[0];
            // The thief is not yet among the archer's own targets, so the later attack on it comes
            // from the drag and not from range.
            Assert.DoesNotContain(thief, archer.attackController.turrets);
            play.Run("drag Archer GoblinThief", "wait 1");
            Assert.Equal(thief, archer.attackController.turretSetByPlayer);
            Assert.NotEqual(home, At(archer));
            Until(play, () => archer.attackController.currentTarget == thief, 10);
            // The thief reads as null once it has been destroyed, which shows the archer killed
            // it.
            Until(play, () => thief == null, 10);
            NoErrors();
        }
    }

    [Fact]
    public void AHeroSentTowardABlockedCellKeepsItsFinishStopsBesideItAndStaysPutWhenWalledIn()
    {
        using (var play = Enter())
        {
            MovingTurret knight = Unit("Knight");
            play.Run("tap Knight", "tap Cell_12_6");
            Until(play, () => At(knight) == "11,5" && !knight.moveObject.isMoving, 10);
            // With false as the second argument the knight walks to 11,3 while its finish stays
            // the earlier Cell(11, 5), as the next assert checks.
            knight.moveObject.SetTarget(Cell(10, 3), false);
            Until(play, () => !knight.moveObject.isMoving, 10);
            Assert.Equal("11,3", At(knight));
            Assert.Equal(Cell(11, 5), knight.moveObject.finish);
            // This walls in the knight: its own cell 11,3 and the cells 11,2, 11,4 and 10,2 become
            // unwalkable. After that, a new target must leave it where it is.
            foreach (int[] c in new[] { new[] { 11, 3 }, new[] { 11, 2 }, new[] { 11, 4 }, new[] { 10, 2 } })
                FillGrid.runtime.grid.SetWalkableAt(c[0], c[1], false);
            knight.moveObject.SetTarget(Cell(10, 3));
            play.Run("wait 1");
            Assert.Equal("11,3", At(knight));
            NoErrors();
        }
    }

    [Fact]
    public void AGridWiderThanHighFindsPathsAndASmoothedPathKeepsEveryTurnAroundItsWalls()
    {
        // The Game scene's FillGrid prefab is set to 18 columns before loading. The cell array
        // must then be 18 by 20 and waves must still spawn, which tests a grid that is not square.
        using (var play = Enter(() => ((GameObject)Resources.Load("Scenes/Game")).transform.Find("FillGrid").GetComponent<FillGrid>().colCount = 18))
        {
            Assert.Equal(new[] { 18, 20 }, new[] { FillGrid.runtime.cells.GetLength(0), FillGrid.runtime.cells.GetLength(1) });
            play.Run("click btnStartWave");
            Until(play, () => Mobs.Count > 0, 10);
            NoErrors();
            // The bool array is indexed [row, column], i.e. [y, x]. So IsWalkableAt(3, 1) reads
            // row 1 { true, false, true, false, true } at x = 3 and gives false, while (4, 2) is
            // true. The walls are at (1,1) and (3,1).
            var grid = new Grid(5, 3, new[,] { { true, true, true, true, true }, { true, false, true, false, true }, { true, true, true, true, true } });
            Assert.Equal(new[] { false, true }, new[] { grid.IsWalkableAt(3, 1), grid.IsWalkableAt(4, 2) });
            List<Vector2> path = FillGrid.runtime.jps.FindPath(0, 0, 4, 2, grid, "Enemy", false, false, true);
            Assert.Equal(new Vector2(4, 2), path.Last());
            Vector2[] turns = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(4, 2) };
            // No turn may be dropped: cutting from (0,0) to (2,2) crosses the wall at (1,1), and
            // cutting from (2,0) to (4,2) crosses the wall at (3,1). Smoothing must therefore
            // return the four points unchanged.
            Assert.Equal(turns, PathfindUtils.SmoothenPath(grid, turns));
        }
    }

    [Fact]
    public void AnAuraWithoutAnEffectStopsHealingAMobThatLeftIt()
    {
        using (var play = Enter())
        {
            SpawnController.runtime.AddMob("Wolf", 0);
            play.Run("wait 0.1");
            MovingTurret wolf = Mobs.Single();
            // The wolf starts at 20 health and is made invulnerable, so a rise above 20 shows the
            // shaman's healing and a steady value shows it stopped.
            wolf.health = 20;
            wolf.isInvulnerable = true;
            SpawnController.runtime.AddMob("GoblinShaman", 0);
            MovingTurret shaman = Mobs.Last();
            // The aura's effect is cleared, so this covers an aura with no effect object.
            shaman.GetComponentInChildren<HealingAura>().effect = null;
            Until(play, () => wolf.health > 20, 2);
            // Healing must stop once the wolf is more than 60 units from the shaman. Health is
            // then read and must not change over the next half second.
            Until(play, () => (wolf.transform.position - shaman.transform.position).magnitude > 60, 5);
            float health = wolf.health;
            play.Run("wait 0.5");
            Assert.Equal(health, wolf.health);
            NoErrors();
        }
    }

    [Fact]
    public void EachPackOfAWaveEntersAtItsOwnSpawnPoint()
    {
        using (var play = Play.Returning("TutorLevel1=1", "TutorLevel2=1", "TutorLevel3=1", "levelToPlay=3"))
        {
            play.Run("click Play", "wait 2", "click LevelButton_02", "click Normal", "click Start", "wait 1");
            // Reversing wave 0's point list before the wave starts changes which spawn point each
            // pack uses. The single mob must then appear at 13,0.
            SpawnController.runtime.waves[0].pointNumbers.Reverse();
            play.Run("click btnStartWave", "wait 0.1");
            Assert.Equal("13,0", At(Mobs.Single()));
            NoErrors();
        }
    }

    [Fact]
    public void AHeroSentToACellAfterChasingAnEnemyKeepsToItWhenAGateCloses()
    {
        using (var play = Enter())
        {
            MovingTurret archer = Unit("Archer");
            SpawnController.runtime.AddMob("BearWhite", 0);
            play.Run("wait 0.1");
            Mobs.Single().isInvulnerable = true;
            // The archer chases the bear, is then sent to cell 16,9, and the gate at 13,10 is
            // repaired on the way. It must end on 15,8 and not return to chasing the bear.
            play.Run("drag Archer BearWhite", "wait 1", "drag Archer Cell_16_9", "tap Cell_13_10", "click btnRepairGate", "click btnApprove");
            Until(play, () => !archer.moveObject.isMoving, 10);
            Assert.Equal("15,8", At(archer));
            NoErrors();
        }
    }

    [Fact]
    public void HeroesShootByThemselvesAndKillsPayThePricePlusTheBonusOnTheFifth()
    {
        using (var play = Enter(() => { ItemsKeeper.runtime.equippedItems[HeroName.Archer] = new List<int> { 3 }; ItemsKeeper.runtime.ApplyItems(); }))
        {
            var paid = new List<int>();
            var expected = new List<int>();
            var seen = new HashSet<MovingTurret>();
            int money = Money;
            play.Run("click btnStartWave");
            Until(play, () =>
            {
                // seen.Add returns true only the first time a mob is seen, so each mob gets one
                // death handler however many polls see it.
                foreach (MovingTurret m in Mobs.Where(seen.Add))
                    m.deathEvent += (t, suicide) => { if (t.health > 0) return; paid.Add(t.price); expected.Add(((GameObject)Resources.Load("Prefabs/Enemies/" + t.name)).GetComponent<MovingTurret>().price + (paid.Count == 5 ? 3 : 0)); };
                return paid.Count == 5;
            });
            Assert.Equal(expected, paid);
            // The level's money must grow by exactly the sum of the recorded payouts.
            Assert.Equal(money + paid.Sum(), Money);
            NoErrors();
        }
    }

    [Fact]
    public void BombersExplodeTanksDropLancersAndAurasHeal()
    {
        using (var play = Enter())
        {
            var heroes = new[] { "Archer", "Knight", "Mage" }.Select(Unit).ToArray();
            var lancers = new HashSet<MovingTurret>();
            var last = new Dictionary<MovingTurret, float>();
            bool exploded = false, healed = false;
            float[] before = null, after = null;
            // Three waves are started 3 seconds apart, so bombers, tanks and lancers all appear
            // during one poll loop.
            play.Run("click btnStartWave", "wait 3", "click btnStartWave", "wait 3", "click btnStartWave");
            Until(play, () =>
            {
                MovingTurret bomb = Mobs.FirstOrDefault(m => m.name == "GoblinBomb");
                if (bomb != null && before == null)
                    bomb.deathEvent += (t, suicide) => { exploded = suicide; before = heroes.Select(h => h.health).ToArray(); };
                if (exploded && after == null && UnityEngine.Object.FindObjectsOfType(typeof(Explosion)).Length == 0)
                    after = heroes.Select(h => h.health).ToArray();
                // Health is compared with the previous poll, so any mob whose health rose between
                // two 0.1 s steps counts as healed.
                healed |= Mobs.Any(m => last.ContainsKey(m) && m.health > last[m]);
                foreach (MovingTurret m in Mobs) last[m] = m.health;
                lancers.UnionWith(Mobs.Where(m => m.name == "GoblinLancer"));
                // The loop ends once the explosion is measured, three distinct lancers have been
                // seen and no Tank is left.
                return after != null && lancers.Count == 3 && !Mobs.Any(m => m.name == "Tank");
            });
            // 40 / 2 is integer division, so each of the three heroes must have lost exactly 20
            // health to the explosion.
            Assert.Equal(before.Select(h => h - 40 / 2), after);
            Assert.True(healed);
            NoErrors();
        }
    }

    [Fact]
    public void EnemiesTargetTheKnightThenTheNearestHeroThenTheExitOrAClosedGate()
    {
        using (var play = Enter())
        {
            MovingTurret archer = Unit("Archer"), knight = Unit("Knight");
            play.Run("tap Archer", "tap Cell_5_3");
            Until(play, () => At(archer) == "4,2" && !archer.moveObject.isMoving, 10);
            // Setting this to 20 before the wolf spawns must lower both its current and its
            // starting speed from 70 to 50.
            LevelDataKeeper.slowParamFastMobs = 20;
            SpawnController.runtime.AddMob("Wolf", 0);
            play.Run("wait 0.1");
            MovingTurret wolf = Mobs.Single();
            wolf.isInvulnerable = true;
            Assert.Equal(new[] { 70f - 20, 70f - 20 }, new[] { wolf.Speed, wolf.InitSpeed });
            Assert.Equal(knight, wolf.target);
            Until(play, () => wolf.attackController.currentTarget == knight, 20);
            // Once the knight is killed, the wolf must switch to whichever remaining hero is
            // nearest by squared distance.
            knight.Damage(1000);
            Assert.Equal(new[] { "Archer", "Barbarian", "Mage" }.Select(Unit).OrderBy(h => (h.transform.position - wolf.transform.position).sqrMagnitude).First(), wolf.target);
            play.Run("tap Cell_13_10", "click btnRepairGate", "click btnApprove");
            SpawnController.runtime.AddMob("Ork", 0);
            play.Run("wait 0.1");
            // After the gate at 13,10 is repaired, a new Ork must target the gate's own
            // MovingTurret instead of a hero.
            Assert.Equal(TempLevelController.runtime.gates.Single().GetComponent<MovingTurret>(), Mobs.Last().target);
            foreach (string hero in new[] { "Archer", "Barbarian", "Mage" }) Unit(hero).Damage(1000);
            SpawnController.runtime.AddMob("Wolf", 0);
            play.Run("wait 0.1");
            // With every hero dead, a new wolf has no target and heads for cell 11,17.
            Assert.Null(Mobs.Last().target);
            Assert.Equal("11,17", Mobs.Last().moveObject.finish.node.x + "," + Mobs.Last().moveObject.finish.node.y);
            NoErrors();
        }
    }

    [Fact]
    public void DamageFollowsCritStunSlowSplashBonusShieldReflectionAndHealing()
    {
        using (var play = Enter())
        {
            SpawnController.runtime.AddMob("BearWhite", 0);
            play.Run("wait 0.1");
            MovingTurret bear = Mobs.Single(), archer = Unit("Archer");
            BaseAttack axe = Attack("Barbarian"), sword = Attack("Knight"), wand = Attack("Mage");
            // The chained assignment sets both values to 1, so the axe always crits and the sword
            // always stuns.
            axe.critChance = sword.stunPercent = 1;
            axe.StartAttack(bear);
            axe.Shot();
            // The bear starts at 300, and the crit must take a doubled 20: 300 - 40 = 260.
            Assert.Equal(300 - 2 * 20, bear.health);
            sword.StartAttack(bear);
            sword.Shot();
            play.Run("wait 0.03");
            Assert.True(bear.moveObject.Block);
            play.Run("wait 1.1");
            Assert.False(bear.moveObject.Block);
            wand.StartAttack(bear);
            wand.Shot();
            // The sword hit takes the bear from 260 to 240, and the wand's bolt must then take 10
            // more, reaching 230.
            Until(play, () => bear.health == 240 - 10, 3);
            play.Run("wait 0.03");
            // The wand slows the bear to 40 * 0.7 = 28 for about 2 seconds, and its speed must
            // then be back at 40.
            Assert.Equal(R(40 * 0.7f), R(bear.Speed));
            play.Run("wait 2.1");
            Assert.Equal(40f, bear.Speed);
            BaseAttack.ApplySplash(Unit("Barbarian"), 40, wand);
            play.Run("wait 0.1");
            var hit = new[] { "Archer", "Knight", "Mage" }.Select(Unit).Where(h => !h.isFullHP).ToList();
            Assert.NotEmpty(hit);
            // Each hero caught by the splash must lose 40 * 0.5 / 2 = 10 health. The Barbarian at
            // the centre must stay at full health.
            Assert.All(hit, h => Assert.Equal(h.maxHealth - 40 * 0.5f / 2, h.health));
            Assert.True(Unit("Barbarian").isFullHP);
            // A 0.5 bonus against BearWhite must turn 10 damage into 15.
            Assert.Equal(15f, BaseAttack.ApplyBonusDamage(bear, new Dictionary<string, float> { { "BearWhite", 0.5f } }, 10));
            float archerHealth = archer.health;
            bear.reflectionValue = 0.5f;
            bear.isInvulnerable = true;
            bear.Damage(10, archer);
            // The bear is invulnerable, so it stays at 230, yet half of the 10 damage, 5, must
            // still be reflected back onto the archer.
            Assert.Equal(new[] { 230, archerHealth - 5 }, new[] { bear.health, archer.health });
            bear.isInvulnerable = false;
            bear.Damage(-1000);
            // Negative damage heals the bear, and health must stop at 300, its starting value.
            Assert.Equal(300f, bear.health);
            NoErrors();
        }
    }

    [Fact]
    public void AnAxeWithNoDelayStrikesAgainAfterEachBlowAndABlowOnAMobNoLongerTargetedIsCalledOff()
    {
        // The Barbarian's attack delay is set to 0 in the data before the level, and the level's
        // axe must carry that 0.
        using (var play = Enter(() => { GlobalDataKeeper.Init(); GlobalDataKeeper.heroes["Barbarian"].attackDelay = 0; }))
        {
            MovingTurret barbarian = Unit("Barbarian");
            BaseAttack axe = Attack("Barbarian");
            int blows = 0;
            axe.attackEnded += a => blows++;
            play.Run("tap Barbarian", "tap Cell_12_6");
            Until(play, () => At(barbarian) == "11,5" && !barbarian.moveObject.isMoving, 10);
            SpawnController.runtime.AddMob("BearWhite", 0);
            MovingTurret bear = Mobs.Single();
            bear.isInvulnerable = true;
            Assert.Equal(0f, axe.delay);
            // The axe must keep striking with no delay; three finished blows show it starts again
            // after each one.
            Until(play, () => blows >= 3, 30);
            AttackController axes = barbarian.attackController;
            Until(play, () => axes.isAttacking && axes.currentTarget == bear, 5);
            // Removing the bear from every target list in the middle of an attack must end the
            // attack at once.
            axes.RemoveTargetAll(bear);
            Assert.False(axes.isAttacking);
            NoErrors();
        }
    }

    /// <summary>The archer gets a knife beside her bow: a second attack, reaching only the next cells.</summary>
    static void GiveTheArcherAKnife()
    {
        var knife = new GameObject("Knife");
        // The child is added to the loaded Archer prefab, so the Archer built in the level carries
        // the knife as a second BaseAttack.
        knife.transform.parent = ((GameObject)Resources.Load("Prefabs/Heroes/Archer")).transform;
        // The HeroAttack layer and a trigger collider of 32 by 32 make the knife a second attack
        // area, smaller than the bow's.
        knife.layer = LayerMask.NameToLayer("HeroAttack");
        BoxCollider blade = knife.AddComponent<BoxCollider>();
        blade.isTrigger = true;
        blade.size = new Vector3(32, 1, 32);
        knife.AddComponent<BaseAttack>();
    }

    [Fact]
    public void AnEnemyPickedByThePlayerStaysPickedWhileAnyAttackStillReachesIt()
    {
        using (var play = Enter(GiveTheArcherAKnife))
        {
            MovingTurret archer = Unit("Archer");
            AttackController arms = archer.attackController;
            BaseAttack bow = Attack("Archer"), knife = arms.allAttacks.Single(a => a.name == "Knife");
            play.Run("tap Archer", "tap Cell_12_6");
            Until(play, () => At(archer) == "11,5" && !archer.moveObject.isMoving, 10);
            SpawnController.runtime.AddMob("BearWhite", 0);
            MovingTurret bear = Mobs.Single();
            bear.isInvulnerable = true;
            Until(play, () => arms.ContainTarget(knife, bear), 20);
            play.Run("drag Archer BearWhite");
            Assert.Equal(bear, arms.turretSetByPlayer);
            // The bear must first be in the knife's reach, and the player's pick must survive once
            // only the bow still reaches it.
            Until(play, () => !arms.ContainTarget(knife, bear), 10);
            Assert.True(arms.ContainTarget(bow, bear));
            Assert.Equal(new[] { bear, bear }, new[] { arms.turretSetByPlayer, arms.currentTarget });
            NoErrors();
        }
    }

    [Fact]
    public void AHeroSentAfterAnotherEnemyNoLongerFollowsTheFirst()
    {
        using (var play = Enter())
        {
            MovingTurret archer = Unit("Archer");
            SpawnController.runtime.AddMob("Wolf", 0);
            play.Run("wait 0.5");
            SpawnController.runtime.AddMob("BearWhite", 0);
            play.Run("wait 0.1");
            MovingTurret wolf = Mobs[0], bear = Mobs[1];
            archer.moveObject.SetTarget(wolf);
            archer.moveObject.SetTarget(bear);
            var headsForTheWolf = new List<bool>();
            // Each time the wolf changes cell, this records whether the archer is still heading
            // for the wolf's cell. The first such record must be false, since the archer was sent
            // on to the bear.
            wolf.moveObject.event_changeCell += t => headsForTheWolf.Add(archer.moveObject.finish == t.moveObject.CurrentCell);
            Until(play, () => headsForTheWolf.Count > 0, 2);
            Assert.False(headsForTheWolf[0]);
            NoErrors();
        }
    }

    [Fact]
    public void ADeadHeroStaysDeadForAnHourMissesBattlesAndIsRevivedForGold()
    {
        // Zero hero-slot entries and 500 gold are appended. The two mode and tutorial flags are
        // also set for the later trip back to the map.
        using (var play = Enter(null, "hero_slot_hero_1=0", "hero_slot_hero_2=0", "hero_slot_hero_3=0", "goldCount=500", "WindowInventoryTutor=1", "Level_1_mode_Normal=1"))
        {
            MovingTurret archer = Unit("Archer");
            play.Run("click btnStartWave", "wait 3", "click btnStartWave", "wait 3", "click btnStartWave");
            // With no timeout given, Until allows the default 60 seconds of waves for the archer
            // to die.
            Until(play, () => archer.isDead);
            Assert.Equal(0, TempLevelController.runtime.heroCount);
            // The dead state must survive a restart: the archer stays dead and is missing from the
            // next battle.
            play.Restart();
            Assert.True(RuntimeGDK.runtime.isHeroDead("Archer"));
            play.Run("click Play", "wait 2", "click LevelButton_03", "click Normal", "click Start", "wait 1");
            Assert.Null(Play.Find("Archer"));
            play.Run("click btnPause", "click btnExit", "wait 3");
            Assert.NotNull(Play.Find("Hero1/dead"));
            // Reviving through the map's price button must clear the dead state and cost 100 of
            // the 500 gold.
            play.Run("click Reanimate/Price", "wait 1");
            Assert.Equal(new object[] { false, 500 - 100 }, new object[] { RuntimeGDK.runtime.isHeroDead("Archer"), GlobalDataKeeper.goldCount });
            HeroState state = RuntimeGDK.runtime.GetHeroState(HeroName.Archer);
            foreach (int minutes in new[] { 59, 61 })
            {
                state.isDead = true;
                state.DeadTime = DateTime.Now.AddMinutes(-minutes);
                // isDead is set back to true each time, then re-read after moving DeadTime back.
                // At 59 minutes it must stay true, and at 61 minutes it must turn false.
                Assert.Equal(minutes < 60, state.isDead);
            }
            NoErrors();
        }
    }

    /// <summary>
    /// Each shown potion slot gives its sprite name and stack count, e.g. "Item_58x2". Slots not
    /// found are skipped, so a short page gives a shorter array.
    /// </summary>
    static string[] Bar() { return new[] { "Potion1", "Potion2", "Potion3" }.Select(Play.Find).Where(p => p != null).Select(p => p.GetComponent<UISprite>().spriteName + "x" + p.GetComponentInChildren<UILabel>().text).ToArray(); }

    [Fact]
    public void PotionsArePagedByKindBuffAHeroUntilTheyWearOffAndAreSoldInBattle()
    {
        // Items 54, 53, 58, 58 and 56 are bought, so the first page shows three kinds with the two
        // 58s stacked, and 56 goes to the second page.
        using (var play = Enter(() => ItemsKeeper.runtime.buyedItems.AddRange(new[] { 54, 53, 58, 58, 56 }), "goldCount=100"))
        {
            BaseAttack bow = Attack("Archer");
            string[] page1 = { "Item_54x1", "Item_53x1", "Item_58x2" };
            Assert.Equal(page1, Bar());
            play.Run("click PotionsRight");
            Assert.Equal(new[] { "Item_56x1" }, Bar());
            // The first drag uses the only potion on page two, 56, so the bar falls back to page
            // one. The second drag uses 54, which leaves 53, 58 and 58 bought.
            play.Run("drag Potion1 Archer", "wait 0.1");
            Assert.Equal(page1, Bar());
            play.Run("drag Potion1 Archer", "wait 0.1");
            // The buff must raise the bow's damage from 30 to 40 and cut its delay to 0.75 * 0.3 =
            // 0.225. After 10 s both values must be back to normal and the buff object must be
            // gone.
            Assert.Equal(R(30 + 10, 0.75f * (1 - 0.7f)), R(bow.damage, bow.delay));
            Assert.Equal(new[] { 53, 58, 58 }, ItemsKeeper.runtime.buyedItems);
            Assert.NotNull(Play.Find("Archer/DamageIncreaseBuff(Clone)"));
            play.Run("wait 10");
            Assert.Equal(R(30, 0.75f), R(bow.damage, bow.delay));
            Assert.Null(Unit("Archer").GetComponent<BaseBuff>());
            Assert.Null(Play.Find("Archer/DamageIncreaseBuff(Clone)"));
            play.Run("drag Potion2 Archer", "wait 0.1", "drag Potion2 Archer", "wait 3.1");
            Assert.Null(Play.Find("Archer/HealthBuff(Clone)"));
            play.Run("click PotionsLeft", "wait 0.5", "click CatAttack", "wait 0.5");
            // Opening the shop from CatAttack must pause the game at timeScale 0, and Exit must
            // restore it to 1.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(new[] { 56, 63 }, Play.Find("Grid").GetComponentsInChildren<Inventory_ShopItem>().Select(i => i.itemInfo.id));
            play.Run("click 000/Buy", "wait 0.5", "click Exit");
            // Buying the first offer must spend 40 of the 100 gold and put one 56 potion back at
            // the end of the bar.
            Assert.Equal(new object[] { 100 - 40, 1f, "Item_56x1" }, new object[] { GlobalDataKeeper.goldCount, Time.timeScale, Bar().Last() });
            NoErrors();
        }
    }

    [Fact]
    public void TheResourceShopTradesStarsForLivesOrGoldElseOpensTheStarShop()
    {
        using (var play = Enter(null, "goldCount=120"))
        {
            int money = Money;
            // These clicks must pause the game and trade stars for 20 money, raise Lives to 21 and
            // leave 60 stars showing.
            play.Run("click AddLives", "click 1", "click 3");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(new[] { "21", (money + 20).ToString(), "60" }, new[] { "Lives", "Money", "GameSourceShop/Stars" }.Select(n => Play.Get<UILabel>(n).text));
            play.Run("click 2");
            Assert.Null(Play.Find("GameSourceShop"));
            play.Run("click 150", "wait 1");
            // After "click 2" closes the resource shop, the 150 offer must take 60 of the 120
            // gold.
            Assert.Equal(60, GlobalDataKeeper.goldCount);
            play.Run("click Exit");
            Assert.Null(Play.Find("WindowMoneyShop"));
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }
    }
}
