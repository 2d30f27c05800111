/*
 * Pause menu actions. Awake hides the tutorial overlay, remembers whether it was showing and
 * stores this instance in the static runtime field. Exit, Resume and Restart each clear that field
 * and set the time scale and screen sleep mode before leaving play or returning to it.
 */
using UnityEngine;

/// <summary>
/// Auxilary class. Closes pause window.
/// </summary>
public class PauseWindow : MonoBehaviour
{
    private bool isTutorActive = false;

    void Awake()
    {
        // Captured before the overlay is hidden so that Resume can restore the tutorial to its
        // earlier visibility.
        isTutorActive = GameWindow.runtime.tutorial.gameObject.activeSelf;
        GameWindow.runtime.tutorial.gameObject.SetActive(false);
        runtime = this;
    }

    public void Exit()
    {
        runtime = null;
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (RuntimeGDK.runtime.levels[1].getIsModeCompleted(LevelModeType.Normal))
        {
            RuntimeGDK.LoadHeroShop();
        }
        else
        {
            RuntimeGDK.LoadMap();
        }
    }

    public void Resume()
    {
        runtime = null;
        // Resume restores the saved cachedTimeScale, while Exit and Restart always set the time
        // scale back to 1.
        Time.timeScale = cachedTimeScale;
        gameObject.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameWindow.runtime.tutorial.gameObject.SetActive(isTutorActive);
        GameMenuController.runtime.CloseWindow();
    }
    public void Restart()
    {
        runtime = null;	
		AnimatedPreloader.LoadLevelWithCartboost(GlobalDataKeeper.currentLevelNum.ToString());
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static PauseWindow runtime;
    public static float cachedTimeScale = 1;
}
