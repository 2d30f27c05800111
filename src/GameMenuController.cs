/*
 * Scene-wide controller for the Escape and Home keys and for one prefab window at a time. What a
 * key press does depends on which screen singletons exist: it quits from the main menu, steps back
 * or closes the open window on level select, leaves the win screen, or opens options or resumes in
 * a game. From the inventory it returns to level select. OpenWindow loads a prefab named after an
 * enum value and closes the current one first.
 */
using UnityEngine;

public class GameMenuController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static GameMenuController runtime;

    public Transform CurrentWindows;


    public enum GameWindowIndex
    {
        /// <summary>
        /// Each name must match a prefab under Prefabs/Interface/Windows, because OpenWindow loads
        /// by ToString.
        /// </summary>
        GameSourceShop, PauseWindow, PotionsShop, WindowMoneyShop, WindowCredits, WindowOptions, WindowStartLevel, WindowHeroShop, WindowPopup
    }

    void Awake()
    {
        runtime = this;
    }

    // Use this for initialization
    void Start()
    {
		
    }

    // Update is called once per frame
    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            // While ActionsController's winActionEveryDay object is active, the key does nothing.
            if (ActionsController.runtime != null && ActionsController.runtime.winActionEveryDay.activeSelf) 
            {
                return;
            }

            if (MainMenuWindow.runtime != null && MainMenuWindow.runtime.gameObject.activeSelf)
            {
                Application.Quit();
            }
            else if (LevelSelectWindow.runtime != null)
            {
                // With no prefab window open, the key goes through WindowThrough's back button.
                if (CurrentWindows == null)
                {
                    WindowThrough.runtime.BtnBackClick(null);
                }
                else 
                {
                    // While a start-level window exists, the key leaves it open.
                    if(WindowStartLevel.runtime != null)
                    {
                        return;
                    }

                    CloseWindow();
                }
            }
            else if (GameWindow.runtime != null)
            {
                if (WinWindow.runtime != null)
                {
                    WinWindow.runtime.btnMainMenuClick();
                }
                else if (CurrentWindows == null)
                {
                    GameWindow.runtime.OpenOptions();
                }
                else
                {
                    PauseWindow.runtime.Resume();
                }
            }
            else if (WindowInventory.runtime != null)
            {
                if (CurrentWindows == null)
                {
                    AnimatedPreloader.LoadLevel("LevelSelect");
                }
                else
                {
                    CloseWindow();
                }
            }
        }
    }

    public Transform OpenWindow(GameWindowIndex win)
    {
        CloseWindow();

        CurrentWindows = (Instantiate(Resources.Load("Prefabs/Interface/Windows/" + win.ToString())) as GameObject).transform;
        // The prefab's own z is kept, while x and y are centred under this controller.
        float z = CurrentWindows.transform.localPosition.z;

        CurrentWindows.name = win.ToString();
        CurrentWindows.parent = this.transform;
        CurrentWindows.transform.localPosition = new Vector3(0, 0, z);
        CurrentWindows.localScale = Vector3.one;

        return CurrentWindows;
    }

    public void CloseWindow()
    {
        if (CurrentWindows == null)
            return;

        Destroy(CurrentWindows.gameObject);
        CurrentWindows = null;
    }

    void OnDestroy()
    {
        runtime = null;
    }
}
