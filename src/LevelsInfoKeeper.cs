/*
 * Inspector-configured prices and the list of static level definitions, with lookups by number and
 * mode, number only, or name. Common loads this component from a Resources prefab.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class LevelsInfoKeeper : MonoBehaviour
{
    public List<int> slotsPrices;
    public int price_Knight;
    public int price_Barbarian;
    public int price_Mage;
    public int trapsHeroDamagePercent;
    public int goldForForceStartWave;

    public int minute_HeroReanimate = 60;
    public int price_HeroReanimate = 100;

    public List<StaticLevelInfo> levels;
    public LevelModeType selectedLevelModType;

    public Checkpoint selectedCheckpoint;

    /// <summary>
    /// Every lookup returns null when nothing matches; the number-only overload returns the first
    /// level with that number in list order, whatever its mode.
    /// </summary>
    public StaticLevelInfo getStaticLevelInfo(int levelNum, LevelModeType mode)
    {
        var levelInfo = levels.FirstOrDefault(a => a.levelNum == levelNum && a.mode == mode);
        return levelInfo;
    }
    public StaticLevelInfo getStaticLevelInfo(int levelNum)
    {
        var levelInfo = levels.FirstOrDefault(a => a.levelNum == levelNum);
        return levelInfo;
    }
    public StaticLevelInfo getStaticLevelInfo(string name)
    {
        var levelInfo = levels.FirstOrDefault(a => a.name == name);
        return levelInfo;
    }
    public int getHeroPrice(HeroName hero)
    {
        // Any hero other than Knight or Mage is charged the barbarian price.
        int price = price_Barbarian;
        if (hero == HeroName.Knight)
        {
            price = price_Knight;
        }
        else if (hero == HeroName.Mage)
        {
            price = price_Mage;
        }
        return price;
    }
}
