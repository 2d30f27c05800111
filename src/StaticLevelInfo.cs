/*
 * Serializable definition of one level, holding lives, money, waves, cell data, gates, spawn
 * crystals, rewards and the mode it belongs to. Construction resets every list to empty, and
 * copyFrom appends copies of waves and gates, while deepCopyForm also copies crystals, rewards and
 * the remaining settings.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class StaticLevelInfo
{
    public string name;
    /// <summary>
    /// displayed for user
    /// </summary>
    public int levelNum;
    public bool isIncludeInBuild;
    public LevelModeType mode;

    public int lives = 20;
    public int money = 100;
    public int minLivesPercentForOneStar = 50;

    public List<Wave> waves;

    public LevelCellInformation cellsInfo;

    public List<GateInfo> gates;
    public List<SpawnCrystalInfo> spawnCrystals;

    public LevelRewards firstReward;
    public LevelRewards secondReward;

    public string description;

    public bool isWithoutHeroes;

    public UnityEngine.Vector3 locationModelScale = UnityEngine.Vector3.one;

    /// <summary>
    /// The chained constructor runs reset first, so the lists exist before copyFrom appends to
    /// them.
    /// </summary>
    public StaticLevelInfo(StaticLevelInfo staticLevelInfo)
        : this()
    {
        copyFrom(staticLevelInfo);
    }

    public StaticLevelInfo()
    {
        reset();
    }

    /// <summary>
    /// Only the name, lists and cell info are reset; lives, money and other fields keep their
    /// values.
    /// </summary>
    public void reset()
    {
        name = "#undef";
        waves = new List<Wave>();
        spawnCrystals = new List<SpawnCrystalInfo>();
        gates = new List<GateInfo>();
        cellsInfo = new LevelCellInformation();
    }

    public void copyFrom(StaticLevelInfo staticLevelInfo)
    {
        // Copying from null or from itself does nothing.
        if (staticLevelInfo == null || staticLevelInfo == this)
            return;

        // The copy's name gets " (Clone)" appended and isIncludeInBuild is forced false rather
        // than copied.
        this.name = staticLevelInfo.name+" (Clone)";
        levelNum = staticLevelInfo.levelNum;
        
        isIncludeInBuild = false;
        mode = staticLevelInfo.mode;
        cellsInfo = staticLevelInfo.cellsInfo.Clone();
        lives = staticLevelInfo.lives;
        money = staticLevelInfo.money;
        // Waves and gates are appended, not replaced, so copying into an instance that already has
        // entries keeps the old ones too.
        foreach (var item in staticLevelInfo.waves)
        {
            waves.Add(new Wave(item));
        }
        foreach (var item in staticLevelInfo.gates)
        {
            gates.Add(new GateInfo(item));
        }

        this.locationModelScale = staticLevelInfo.locationModelScale;
    }

    /// <summary>
    /// Runs copyFrom and then copies the spawn crystals, rewards, description, hero flag and
    /// one-star threshold that copyFrom leaves alone.
    /// </summary>
    public void deepCopyForm(StaticLevelInfo staticLevelInfo)
    {
        copyFrom(staticLevelInfo);

        foreach (var item in staticLevelInfo.spawnCrystals)
        {
            spawnCrystals.Add(new SpawnCrystalInfo(item));
        }

        firstReward = new LevelRewards(staticLevelInfo.firstReward);
        secondReward = new LevelRewards(staticLevelInfo.secondReward);

        description = staticLevelInfo.description;

        isWithoutHeroes = staticLevelInfo.isWithoutHeroes;

        minLivesPercentForOneStar = staticLevelInfo.minLivesPercentForOneStar;
    }
}
