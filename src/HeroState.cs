/*
 * Tracks whether one hero is dead and when it died, and persists both in PlayerPrefs. Once a
 * configured number of minutes has passed, it revives the hero and saves. That check runs lazily,
 * whenever isDead is read.
 */
using System;
using UnityEngine;

public class HeroState
{
    public HeroName Hero;

    private bool _isDead;
    public DateTime DeadTime;
    public bool IsFromHeroShop;

    public HeroState(HeroName heroName)
    {
        Hero = heroName;
    }

    public bool isDead
    {
        get
        {
            // Reading a dead flag first runs the timer check, which may revive and save before the
            // value is returned.
            if (_isDead)
                UnlockByTime();
            return _isDead;
        }
        set { _isDead = value; }
    }

    public void Save()
    {
        PlayerPrefsX.SetBool(string.Format("deadHero_{0}_isDead", Hero.ToString()), _isDead);
        PlayerPrefs.SetString(string.Format("deadHero_{0}_time", Hero.ToString()), DeadTime.ToString());
    }

    public void Load()
    {
        isDead = PlayerPrefsX.GetBool(string.Format("deadHero_{0}_isDead", Hero.ToString()));
        string s = PlayerPrefs.GetString(string.Format("deadHero_{0}_time", Hero.ToString()));
        // With no stored time, the timer starts from now.
        if (string.IsNullOrEmpty(s))
            DeadTime = DateTime.Now;
        else
            DeadTime = DateTime.Parse(s);
    }

    private TimeSpan GetTimeLeft()
    {
        // Remaining time is death time plus minute_HeroReanimate minutes minus now. A hero that
        // died 20 minutes ago with a setting of 30 has 10 minutes left; a result at or below zero
        // means the wait is over.
        return DeadTime + new TimeSpan(0, 0, RuntimeGDK.runtime.prefab_Levels.minute_HeroReanimate, 0) -
               DateTime.Now;
    }

    public TimeSpan UnlockByTime()
    {
        TimeSpan diff = GetTimeLeft();
        if (diff <= TimeSpan.Zero)
        {
            Reanimate();
        }
        return diff;
    }

    public void Reanimate()
    {
        isDead = false;
        Save();
    }
}
