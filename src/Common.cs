/*
 * Static helpers shared across the game. They load the level-info prefab from Resources, resolve
 * the current level and mode to a StaticLevelInfo, and clear a selected checkpoint whose level is
 * 0. They also map spawn directions to grid offsets and count input-disable requests. Most level
 * lookups go through getLevelsInfoKeeper, which reloads the prefab on every call.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

public class Common
{
    /// <summary>
    /// Enemy category lists overlap: GoblinBomb is also a foot enemy, and Ork and zombie are both
    /// foot and boss enemies.
    /// </summary>
    public static List<Enemies> flyEnemies = new List<Enemies>() {
        Enemies.Lich,
        Enemies.Demonessa,
        Enemies.DarkPriestess
    };
    public static List<Enemies> footEnemies = new List<Enemies>() {
        Enemies.Bear,
        Enemies.GoblinThief,
        Enemies.GoblinSword,
        Enemies.GoblinBomb,
        Enemies.Skeleton,
        Enemies.SkeletonWarrior,
        Enemies.Rogue,
        Enemies.Ork,
        Enemies.zombie,
        Enemies.GoblinShaman,
        Enemies.BearWhite,
        Enemies.GoblinLancer,
        Enemies.Wolf,
        Enemies.Tank
    };
    public static List<Enemies> bombEnemies = new List<Enemies>() {
        Enemies.GoblinBomb,
    };
    public static List<Enemies> bossEnemies = new List<Enemies>() {
        Enemies.Ork,
        Enemies.zombie,
    };

    /// <summary>
    /// Dot product of two vectors, e.g. (1,2,3) and (4,5,6) give 4+10+18 = 32.
    /// </summary>
    public static float Scalar(Vector3 vec1, Vector3 vec2)
    {
        return vec1.x * vec2.x + vec1.y * vec2.y + vec1.z * vec2.z;
    }

    /// <summary>
    /// A non-enum type gets null rather than an exception, so callers must check for it.
    /// </summary>
    public static List<string> getEnumNames(System.Type aType)
    {
        if (!aType.IsEnum)
        {
            return null;
        }
        var retVal = System.Enum.GetNames(aType).ToList();
        return retVal;
    }

    public static List<T> getEnumValues<T>()
    {
        Type aType = typeof(T);
        if (!aType.IsEnum)
        {
            return null;
        }
        var retVal = System.Enum.GetValues(aType).OfType<T>().ToList();
        return retVal;
    }

    public static string LevelsInfoKeeperPath = "Prefabs/LevelInfo/LevelInfo";

    public static void printCallStack() { }

    public static bool showConfirmDialog(string text = "Sure?O_o", string btnYesText = "Yes", string btnNoText = "No")
    {
        return true;
    }

    /// <summary>
    /// Outside a menu-started play session the scene name itself is parsed as the level number,
    /// e.g. scene "12" gives 12; a non-numeric name makes int.Parse throw FormatException.
    /// </summary>
    public static int loadedLevelNum
    {
        get
        {
            if (GlobalDataKeeper.isFromMenu && Application.isPlaying)
            {
                return GlobalDataKeeper.currentLevelNum;
            }
            else
                return int.Parse(Application.loadedLevelName);
        }
    }

    public static LevelModeType selectedLevelModType
    {
        get
        {
            return getLevelsInfoKeeper().selectedLevelModType;
        }
    }

    /// <summary>
    /// With isNullable the lookup returns null when no level matches the loaded number and mode;
    /// otherwise First throws InvalidOperationException. Both properties in the predicate are
    /// re-read for each level tested.
    /// </summary>
    public static StaticLevelInfo getLoadedLevelInfo(LevelsInfoKeeper keeper = null, bool isNullable = false)
    {
        if (keeper == null)
            keeper = getLevelsInfoKeeper();

        if (isNullable)
        {
            return keeper.levels.FirstOrDefault(a => a.levelNum == loadedLevelNum && a.mode == selectedLevelModType);
        }
        else
            return keeper.levels.First(a => a.levelNum == loadedLevelNum && a.mode == selectedLevelModType);
    }

    /// <summary>
    /// With instantiate false this is the component on the loaded prefab asset itself, so field
    /// writes such as clearing selectedCheckpoint go to that shared asset rather than to a scene
    /// copy.
    /// </summary>
    public static LevelsInfoKeeper getLevelsInfoKeeper(bool instantiate = false)
    {
        return getLevelsInfoKeeperGO(instantiate).GetComponent<LevelsInfoKeeper>();
    }

    public static Checkpoint getSelectedCheckpoint()
    {
        var cp = getLevelsInfoKeeper().selectedCheckpoint;
        // A checkpoint whose level is 0 counts as no checkpoint and is also cleared on the keeper,
        // so later calls see null directly.
        if (cp != null && cp.level == 0)
        {
            cp = null;
            getLevelsInfoKeeper().selectedCheckpoint = null;
        }

        return cp;
    }

    public static GameObject getLevelsInfoKeeperGO(bool instantiate = false)
    {
        // Resources.Load returns null when nothing exists at the path, and the as-cast gives null
        // for a non-GameObject asset.
        GameObject obj = Resources.Load(LevelsInfoKeeperPath) as GameObject;

        if (instantiate == true)
        {
            obj = UnityEngine.Object.Instantiate(obj) as GameObject;
        }

        return obj;
    }

    /// <summary>
    /// Grid offset added to a cell to get the neighbour in a spawn direction; e.g. TopLeft gives
    /// (1,1), so cell (5,5) maps to (6,6). Center and any unlisted value give (0,0).
    /// </summary>
    public static Vector2 getDeltaBySpawnDirection(SpawnDirection dir)
    {
        if (dir == SpawnDirection.TopLeft)
        {
            return new Vector2(1, 1);
        }
        else if (dir == SpawnDirection.Top)
        {
            return new Vector2(1, 0);
        }
        else if (dir == SpawnDirection.TopRight)
        {
            return new Vector2(1, -1);
        }
        else if (dir == SpawnDirection.Right)
        {
            return new Vector2(0, -1);
        }
        else if (dir == SpawnDirection.BottomRight)
        {
            return new Vector2(-1, -1);
        }
        else if (dir == SpawnDirection.Bottom)
        {
            return new Vector2(-1, 0);
        }
        else if (dir == SpawnDirection.BottomLeft)
        {
            return new Vector2(-1, 1);
        }
        else if (dir == SpawnDirection.Left)
        {
            return new Vector2(0, 1);
        }
        else
            return new Vector2(0, 0);
    }

    #region ToggleInput
    /// <summary>
    /// Counts outstanding disable requests so nested disables need a matching number of enables.
    /// </summary>
    public static int ToggleInput_counter = 0;
    /// <summary>
    /// Use for disable our mouse's input
    /// TRUE == CAN INPUT
    /// FALSE == DENIED INPUT
    /// </summary>
    public static void ToggleInput(bool isEnabled)
    {
        if (!isEnabled)
        {
            ToggleInput_counter += 1; // INCREMENT
        }
        else
        {
            ToggleInput_counter -= 1; // DECREMENT
            // Clamping keeps surplus enables from going negative: two disables followed by three
            // enables leave the counter at 0, not -1.
            ToggleInput_counter = Mathf.Max(ToggleInput_counter, 0);
            if (ToggleInput_counter != 0)
            {
                return; //NO CHANGED
            }
        }

    }

    #endregion ToggleInput

    /// <summary>
    /// Coroutine that must be run with StartCoroutine; it pairs one disable with one enable after
    /// the given scaled-time duration.
    /// </summary>
    public static IEnumerator disableInputTimed(float duration)
    {
        UnityEngine.Debug.Log("ToggleInput" + duration);
        Common.ToggleInput(false);

        yield return new WaitForSeconds(duration);

        UnityEngine.Debug.Log("ToggleInput" + duration);
        Common.ToggleInput(true);
    }
    public static IEnumerator destroyDelayed(UnityEngine.Object obj, float delay = 0)
    {
        // A zero delay, tested with Approximately so tiny float values also count, waits two
        // end-of-frame points instead of a timed wait before destroying.
        if (!Mathf.Approximately(delay, 0))
            yield return new WaitForSeconds(delay);
        else
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        UnityEngine.Object.Destroy(obj);
    }
}
