/*
 * Drives the in-game level editor through scripted UI steps and checks both the visible labels and
 * the loaded level data. Every test starts from Enter, which writes saved progress, walks from the
 * menu into level 2 in Normal mode, runs any extra steps and then opens the editor. The using
 * block disposes the Play session at the end of each test. The static helpers read live singletons
 * such as Common.getLoadedLevelInfo and TempLevelController.runtime, so they are only meaningful
 * while a level is loaded. Each test finishes with NoErrors, which requires the collected error
 * text to be empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests
{
    /// <summary>A returning player enters level 2 (two spawn points, a crystal); the designer shows the editor and opens it.</summary>
    static Play Enter(params string[] first)
    {
        var play = Play.Returning("TutorLevel1=1", "TutorLevel2=1", "TutorLevel3=1", "levelToPlay=3");
        play.Run("click Play", "wait 2", "click LevelButton_02", "click Normal", "click Start", "wait 1");
        // These caller steps run before the editor opens, so a test can start a wave first; most
        // callers pass none and open the editor before any wave.
        play.Run(first);
        // The Editor object is activated first so that btnOpenEditor can be clicked.
        play.Run("activate Editor", "click btnOpenEditor");
        return play;
    }

    /// <summary>
    /// This is read again on every access, so asserts see the level data as the editor's last save
    /// left it.
    /// </summary>
    static StaticLevelInfo Level { get { return Common.getLoadedLevelInfo(); } }
    static string[] Labels(string name) { return Play.Find(name).GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray(); }
    static string Waves { get { return Play.Get<UILabel>("GameWindow/Waves").text; } }
    /// <summary>
    /// Destroyed mobs stay in the runtime list but compare equal to null under Unity's equality, so
    /// they are filtered out before counting or picking.
    /// </summary>
    static MovingTurret[] Mobs { get { return TempLevelController.runtime.mobs.Where(m => m != null).ToArray(); } }
    /// <summary>
    /// Formats one spawn point's packs as enemyType@delayPack joined by spaces; for example, wave
    /// 0, point 0 reads "GoblinThief@0 GoblinSword@2" as loaded.
    /// </summary>
    static string Packs(int wave, int point) { return string.Join(" ", Level.waves[wave].packs[point].packs.Select(p => p.enemyType + "@" + p.delayPack)); }
    static void NoErrors() { Assert.Equal("", Play.Errors); }

    [Fact]
    public void OpeningPausesTheLevelAndNumbersTheSpawnCellsAndBackResumesIt()
    {
        using (var play = Enter("click btnStartWave", "wait 1"))
        {
            // A wave was started before the editor opened, yet after 20 seconds the counter still
            // shows 1/3 with timeScale 0.
            play.Run("wait 20");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("1/3", Waves);
            // While the editor is open, the spawn cell Cell_14_1 carries a number label, here 2;
            // Back removes it.
            Assert.Equal("2", Play.Get<TextMesh>("Cell_14_1/text").text);
            play.Run("click btnBack", "wait 20");
            Assert.Null(Play.Find("Cell_14_1/text"));
            Assert.NotNull(Play.Find("btnOpenEditor"));
            // Twenty seconds after Back, the counter moves from 1/3 to 3/3, so play has resumed.
            Assert.Equal("3/3", Waves);
            NoErrors();
        }
    }

    [Fact]
    public void TheCurrentWavesCheckpointIsSavedUnderAUniqueNameAndApplyingItReloadsTheLevelAtThatWave()
    {
        using (var play = Enter())
        {
            play.Run("type CheckpointName Early", "click SaveCheckpoint");
            // A save before any wave has started adds no entry to the list.
            Assert.Empty(Labels("Checkpoints"));
            play.Run("click btnBack", "click btnStartWave", "wait 9", "click btnOpenEditor", "type CheckpointName Boss", "click SaveCheckpoint", "click SaveCheckpoint");
            // Saving twice under the same name gives the second entry the suffix " (01)".
            Assert.Equal(new[] { "Boss", "Boss (01)" }, Labels("Checkpoints"));
            string xml = File.ReadAllText(Path.Combine(play.Folder, "checkpoints.xml"));
            Assert.Contains("<name>Boss (01)</name>", xml);
            Assert.Contains("<waveNum>1</waveNum>", xml);
            // Apply closes the editor and reloads the level at the saved wave, so the next start
            // moves the counter from 1/3 to 2/3.
            play.Run("click Apply", "wait 1");
            Assert.Null(Play.Find("MainEditor"));
            Assert.Equal("1/3", Waves);
            play.Run("click btnStartWave", "wait 0.1");
            Assert.Equal("2/3", Waves);
            NoErrors();
        }
    }

    [Fact]
    public void TheWaveEditorAddsDeletesAndSavesWavesAndOpensAWavesPacks()
    {
        using (var play = Enter())
        {
            // Add appends a fourth row, and rows 0 and 3 get delays 3 and 4.5. After saving, row 1
            // is deleted, which leaves the delays 3, 8, 4.5.
            play.Run("click btnWaveEditor", "click btnAdd", "type 0/Delay 3", "type 3/Delay 4.5", "click btnSave", "click 1/btnDelete");
            Assert.Equal(new[] { 3f, 8f, 4.5f }, Level.waves.Select(w => w.delayWave));
            // The labels alternate row number and delay, with the rows renumbered 1 to 3 after the
            // deletion.
            Assert.Equal(new[] { "1", "3", "2", "8", "3", "4.5" }, Labels("WaveEditor"));
            play.Run("click 1/btnEdit");
            Assert.Equal(1, WaveEditor.runtime.curWaveNumber);
            // The packs editor lists one button per spawn point of the chosen wave, here points 1
            // and 2.
            Assert.Equal(new[] { "1", "2" }, Labels("PacksEditor/Points"));
            NoErrors();
        }
    }

    [Fact]
    public void ThePacksEditorEditsAPointsPacksAndStoresAndAppendsPackSets()
    {
        using (var play = Enter())
        {
            // Point 0 starts with two packs; Add makes a third and deleting row 2 removes it again
            // before row 0 is edited.
            play.Run("click btnWaveEditor", "click 0/btnEdit", "click 0/btnPoint", "click btnAdd", "click 2/btnDelete");
            play.Run("click 0/Enemy", "click Drop-down List/Bear", "type 0/Delay 0.5", "click btnSave");
            Assert.Equal("Bear@0.5 GoblinSword@2", Packs(0, 0));
            // The set is stored twice, as Duo and Duo (01). Applying it to point 1 appends its two
            // packs after that point's existing GoblinThief@1.
            play.Run("type PackSetName Duo", "click SavePackSet", "click SavePackSet", "click 1/btnPoint", "click Apply", "click btnSave");
            Assert.Equal(new[] { "Duo", "Duo (01)" }, Labels("PackSets"));
            Assert.Equal("GoblinThief@1 Bear@0.5 GoblinSword@2", Packs(0, 1));
            NoErrors();
        }
    }

    [Fact]
    public void AddingOrSavingPacksBeforeAPointIsChosenDoesNothing()
    {
        using (var play = Enter())
        {
            // No point button is clicked, so Add, Save and SavePackSet all run with no point
            // selected.
            play.Run("click btnWaveEditor", "click 0/btnEdit", "click btnAdd", "click btnSave", "click SavePackSet");
            Assert.Empty(Labels("PacksEditor/Packs"));
            Assert.Equal("GoblinThief@0 GoblinSword@2", Packs(0, 0));
            NoErrors();
        }
    }

    [Fact]
    public void TheStatsEditorSavesFractionalStatsThatTheNextEnemyGets()
    {
        using (var play = Enter())
        {
            play.Run("click btnHeroesEditor", "click btnEnemies", "click btnHero");
            // These are GoblinThief's loaded stats, and this enemy shows no Aura field.
            Assert.Equal(new[] { "19", "5", "5", "1", "60" }, Labels("HeroInfo"));
            Assert.Null(Play.Find("HeroInfo/Aura"));
            play.Run("type HeroInfo/Health 30", "type HeroInfo/Armor 2.5", "type HeroInfo/Damage 3.5", "type HeroInfo/Speed 45.5", "click btnSave");
            HeroStats s = GlobalDataKeeper.enemies["GoblinThief"];
            // The fractions 2.5, 3.5 and 45.5 survive the save into GlobalDataKeeper.enemies.
            Assert.Equal(new[] { 30, 2.5f, 3.5f, 45.5f }, new[] { s.health, s.armor, s.baseDamage, s.movingSpeed });
            play.Run("click btnBack", "click btnBack", "click btnStartWave", "wait 0.5");
            // Half a second into the first wave the only mob is the thief, and it carries the
            // edited health, damage and speed.
            MovingTurret thief = Mobs.Single();
            Assert.Equal(new[] { 30, 3.5f, 45.5f }, new[] { thief.health, thief.GetComponentInChildren<BaseAttack>().damage, thief.moveObject.speed });
            NoErrors();
        }
    }

    [Fact]
    public void TheSpawnCrystalsEditorSavesACrystalsSettings()
    {
        using (var play = Enter())
        {
            play.Run("click btnSpawnCrystalsEditor", "type 0/StartWave 1", "type 0/StartDelay 1.5", "type 0/MinDelay 0.5", "type 0/MobsCount 2", "type 0/SpeedUp 0.25", "type 0/StartTime 0.1");
            play.Run("click 0/Enemy", "click Drop-down List/Bear", "click 0/Direction", "click Drop-down List/Left", "click btnSave");
            // The level has exactly one crystal, and all the typed fields went to row 0.
            SpawnCrystalInfo c = Level.spawnCrystals.Single();
            Assert.Equal(new[] { 1, 1.5f, 0.5f, 2, 0.25f, 0.1f }, new[] { c.startWave, c.startDelay, c.minDelay, c.mobCountToSpeedUp, c.speedUp, c.startWorkTime });
            Assert.Equal(Enemies.Bear, c.enemy);
            Assert.Equal(SpawnDirection.Left, c.direction);
            NoErrors();
        }
    }

    [Fact]
    public void EditedWavesPacksAndCrystalsArePlayedAfterARestartOrACheckpointApply()
    {
        using (var play = Enter("click btnStartWave", "wait 9"))
        {
            // The checkpoint is saved at wave 2, before any of the edits below, and Add then makes
            // a fourth wave.
            play.Run("type CheckpointName Wave2", "click SaveCheckpoint", "click btnWaveEditor", "click btnAdd");
            play.Run("click 0/btnEdit", "click 0/btnPoint", "click 0/Enemy", "click Drop-down List/GoblinSword", "type 0/Delay 0.5", "click btnSave", "click btnBack");
            play.Run("click 1/btnEdit", "click 0/btnPoint", "click 0/Enemy", "click Drop-down List/Bear", "click btnSave", "click btnBack", "click btnBack");
            // The crystal's direction is left as loaded, so the position check below uses Bottom.
            play.Run("click btnSpawnCrystalsEditor", "type 0/StartWave 1", "type 0/StartDelay 0.2", "type 0/StartTime 0", "click btnSave", "click btnBack", "click btnBack");
            play.Run("click btnPause", "click btnRestart", "wait 2");
            // After the restart the counter shows of 4, so the added wave is kept.
            Assert.Equal("0/4", Waves);
            play.Run("click btnStartWave", "wait 0.3");
            MovingTurret fromCrystal = Mobs.Single();
            // With start wave 1, delay 0.2 and start time 0, the crystal's mob is the only one at
            // 0.3 s. It starts one step from cell (13, 8) in the Bottom direction.
            Assert.Equal(new Vector2(13, 8) + Common.getDeltaBySpawnDirection(SpawnDirection.Bottom), fromCrystal.startNode);
            play.Run("wait 0.3");
            // At 0.6 s the edited first pack, GoblinSword at delay 0.5, has spawned last.
            Assert.Equal("GoblinSword", Mobs.Last().name);
            play.Run("activate Editor", "click btnOpenEditor", "click Apply", "wait 1", "click btnStartWave", "wait 0.2");
            // After applying the checkpoint that was saved before the edits, the counter reads 2/4
            // and a Bear appears, so the edited waves are the ones played.
            Assert.Equal("2/4", Waves);
            Assert.Contains(Mobs, m => m.name == "Bear");
            NoErrors();
        }
    }
}
