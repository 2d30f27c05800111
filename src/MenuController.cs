/*
 * Keeps a scene's menu windows as a list of transforms and switches between them. A non-popup open
 * closes every listed window and becomes currentWindow. A popup opens over it and is pushed on a
 * history stack that closing pops. With showTransitWindow, the open is deferred behind a fading
 * overlay: input is blocked, the switch happens when the fade-in ends, the overlay stays at least
 * one second after that, and then it fades out, input returns and OnTransitWindowClosed fires.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuController : MonoBehaviour
{
    public enum GameScenes
    {
        Preloader = 0,
        MainMenu = 1,
        LevelSelect = 2,
        Heroes = 3,
        Inventory = 4,
        Game = 5
    }

    /// <summary>
    /// Windows of the LevelSelect scene by their place in windowTransformList: the map with its
    /// header, and the main window, which opens as a popup over the map.
    /// </summary>
    public enum MENU_ID
    {
        MAP = 0,
        LEVEL_SELECT = 1
    }

    public delegate void TransitWindowClosed();
    public event TransitWindowClosed OnTransitWindowClosed;

    private static GameScenes _currentScene;

    public static bool isFirstOpen = true;

    public static MenuController runtime;

    public List<Transform> windowTransformList;
    public GameObject windowThrough;
    public GameObject transitWindow;
    public TweenAlpha transitWindowTween;

    /// <summary>
    /// Window index and popup flag saved for the deferred switch after the fade-in.
    /// </summary>
    public int windowToOpenInd = 0;
    public bool windowToOpenIsPopup;
    private DateTime time_transitWindowBecameVisible;

    public Stack<Transform> popupsWindowsHistory;

    public Transform currentWindow;
    public Transform popupWindow;

    /// <summary>
    /// Setting the scene also starts loading it through the preloader, by the enum's name.
    /// </summary>
    public static GameScenes currentScene
    {
        get
        {
            return _currentScene;
        }
        set
        {
            _currentScene = value;
            AnimatedPreloader.LoadLevel(_currentScene.ToString());
        }

    }

    void Awake()
    {
        // Only one instance is kept. When a new one wakes, the old one is destroyed and the new
        // one takes its place as runtime, with its own history stack.
        if (runtime != null)
        {
            DestroyImmediate(runtime.gameObject);
        }

        runtime = this;

        // Global data loads only for the first controller to wake in the process.
        if (isFirstOpen)
        {
            GlobalDataKeeper.Load();
            isFirstOpen = false;
        }

        popupsWindowsHistory = new Stack<Transform>();
    }

    void Start()
    {
        // Index 0 opens as the base window and index 1 as a popup over it.
        runtime.OpenWindow(0);
        runtime.OpenWindow(1, true);
    }

    public void CloseWindow(Transform windowToClose)
    {
        // Closing a transform that isn't listed does nothing.
        if (windowTransformList.Contains(windowToClose))
        {
            windowTransformList[windowTransformList.IndexOf(windowToClose)].gameObject.SetActive(false);

            // History pops only when this window is on top, so a popup lower in the stack stays in
            // it.
            if (popupsWindowsHistory.Count > 0 && popupsWindowsHistory.Peek() == windowToClose)
            {
                popupsWindowsHistory.Pop();
            }

            // If the closed window was the active popup, the one below it in history becomes
            // active, or none.
            if (popupWindow == windowToClose)
            {
                if (popupsWindowsHistory.Count == 0)
                {
                    popupWindow = null;
                }
                else 
                {
                    popupWindow = popupsWindowsHistory.Peek();
                }
            }
        }
    }

    /// <summary>
    /// Closing every listed window also empties the popup history and clears popupWindow, even
    /// where a popup lower in the history was closed while not on top.
    /// </summary>
    public void CloseAllWindows()
    {
        for (int i = 0; i < windowTransformList.Count; i++)
        {
            CloseWindow(windowTransformList[i]);
        }
        popupsWindowsHistory.Clear();
        popupWindow = null;
    }

    public void OpenWindow(int windowNum, bool isPopup = false, bool showTransitWindow = false)
    {
        if (showTransitWindow && transitWindow != null)
        {
            if (transitWindowTween == null)
            {
                // The overlay tween is looked up once on a child named "bg" and then cached.
                transitWindowTween = transitWindow.transform.FindChild("bg").GetComponent<TweenAlpha>();
            }

            transitWindow.SetActive(true);
            // Alpha starts at 0 and Toggle runs the tween forward. When it finishes,
            // onTweenFinishedFirst performs the switch.
            transitWindowTween.alpha = 0f;
            transitWindowTween.Reset();
            transitWindowTween.Toggle();

            // Input stays off until onTweenFinishedSecond turns it back on.
            Common.ToggleInput(false);

            transitWindowTween.onFinished = onTweenFinishedFirst;

            windowToOpenInd = windowNum;
            windowToOpenIsPopup = isPopup;
        }
        else
        {
            if (!isPopup)
            {
                CloseAllWindows();
            }

            windowTransformList[windowNum].gameObject.SetActive(true);

            if (!isPopup)
            {
                currentWindow = windowTransformList[windowNum];
            }
            else
            {
                popupWindow = windowTransformList[windowNum];
                popupsWindowsHistory.Push(popupWindow);
            }
        }
    }

    public void OpenWindow(MENU_ID window)
    {
        OpenWindow((int)window, true);
    }

    void OnGUI()
    {
    }

    void onTweenFinishedFirst(UITweener tween)
    {
        time_transitWindowBecameVisible = DateTime.Now;

        if (!windowToOpenIsPopup)
        {
            CloseAllWindows();
        }

        windowTransformList[windowToOpenInd].gameObject.SetActive(true);

        if (!windowToOpenIsPopup)
        {
            currentWindow = windowTransformList[windowToOpenInd];
        }
        else
        {
            // A different active popup is closed first, so the new one replaces it instead of
            // stacking. Reopening the same popup pushes it a second time.
            if (popupWindow != null && popupWindow != windowTransformList[windowToOpenInd])
            {
                CloseWindow(popupWindow);
            }

            popupWindow = windowTransformList[windowToOpenInd];
            popupsWindowsHistory.Push(popupWindow);
        }

        StartCoroutine(onTweenFinishedFirstDelayed());
    }

    IEnumerator onTweenFinishedFirstDelayed()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        //just to be sure that OnDisable is called before

        var timeSinceTransitWindowBecameVisible = DateTime.Now.Subtract(time_transitWindowBecameVisible);
        // Time left until one second has passed. For example, 0.3 s since the switch gives a 0.7 s
        // wait, and anything over one second gives no wait.
        timeSinceTransitWindowBecameVisible = new TimeSpan(0, 0, 0, 1).Subtract(timeSinceTransitWindowBecameVisible);
        if (timeSinceTransitWindowBecameVisible.TotalSeconds > 0)
        {
            yield return new WaitForSeconds((float)timeSinceTransitWindowBecameVisible.TotalSeconds);
        }

        // Toggling again runs the tween back the other way, and the next finish goes to
        // onTweenFinishedSecond.
        transitWindowTween.Toggle();

        transitWindowTween.onFinished = onTweenFinishedSecond;
    }

    void onTweenFinishedSecond(UITweener tween)
    {
        // Returns the tween to its start state and disables it before input is restored and the
        // overlay hidden.
        transitWindowTween.alpha = 0f;
        transitWindowTween.Toggle();
        transitWindowTween.Reset();
        transitWindowTween.enabled = false; 

        Debug.Log("ToggleInput" + true);
        Common.ToggleInput(true);

        transitWindowTween.onFinished = null;
        transitWindow.SetActive(false);

        SendTransitWindowClosed();
    }

    void SendTransitWindowClosed()
    {
        // Listeners are optional, and with none the event is not raised.
        if (OnTransitWindowClosed != null)
        {
            OnTransitWindowClosed();
        }
    }

    void OnDestroy()
    {
        runtime = null;
    }
}
