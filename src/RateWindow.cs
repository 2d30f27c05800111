/*
 * Rate-the-app prompt that hides the tutorial while open and restores it on close. Awake and every
 * Update record whether the tutorial was active, then deactivate it. Each closing path reactivates
 * it to the recorded state and hides this window. The choices set RuntimeGDK.runtime.RateIndex:
 * Rate and Never set -1, and Later sets 0. Each choice logs a Rate_App value under the
 * reanimate_hero event.
 */
using UnityEngine;
using System.Collections.Generic;

public class RateWindow : MonoBehaviour {

     private bool isTutorActive;
    void Awake()
    {
        // With no tutorial object, isTutorActive stays false and the closing paths skip restoring
        // it.
        if (WindowInventory.runtime.tutorial == null)
            return;
        isTutorActive = WindowInventory.runtime.tutorial.gameObject.activeSelf;
        WindowInventory.runtime.tutorial.gameObject.SetActive(false);
       
    }
    void Rate()
    {
        // Without an internet connection the prompt closes as Later, so RateIndex becomes 0 rather
        // than -1.
        if (!GameApi.CheckForInternetConnection())
        {
            Exit();
            return;
        }
        SocialNetwork.RateApplication();
        Dictionary<string, string> logFlurryArgs = new Dictionary<string, string>
                                {
                                        {"Rate_App", "Yes"}
                                };
        GameApi.FlurryLogEventWithParams("reanimate_hero", logFlurryArgs);
       
            RuntimeGDK.runtime.RateIndex = -1;
            if (WindowInventory.runtime.tutorial != null)
                WindowInventory.runtime.tutorial.gameObject.SetActive(isTutorActive);
        
        gameObject.SetActive(false);
    }
    void Later()
    {
        Exit();
    }
    void Never()
    {
        RuntimeGDK.runtime.RateIndex = -1;
        Dictionary<string, string> logFlurryArgs = new Dictionary<string, string>
                                {
                                        {"Rate_App", "No"}
                                };
        GameApi.FlurryLogEventWithParams("reanimate_hero", logFlurryArgs);
            if (WindowInventory.runtime.tutorial != null)
                WindowInventory.runtime.tutorial.gameObject.SetActive(isTutorActive);
            gameObject.SetActive(false);
    }
    void Exit()
    {
        RuntimeGDK.runtime.RateIndex = 0;
        Dictionary<string, string> logFlurryArgs = new Dictionary<string, string>
                                {
                                        {"Rate_App", "Later"}
                                };
        GameApi.FlurryLogEventWithParams("reanimate_hero", logFlurryArgs);
        if (WindowInventory.runtime.tutorial != null)
            WindowInventory.runtime.tutorial.gameObject.SetActive(isTutorActive);
       gameObject.SetActive(false);
       
        
    }
	void Start () {
	
	}
	void Update () {
        // If the tutorial is turned back on while the prompt is open, it is hidden again and
        // isTutorActive becomes true, so closing shows it again.
        if (WindowInventory.runtime.tutorial != null)
            if (WindowInventory.runtime.tutorial.gameObject.activeSelf)
            {
                isTutorActive = WindowInventory.runtime.tutorial.gameObject.activeSelf;
                WindowInventory.runtime.tutorial.gameObject.SetActive(false);
            }
	}
}
