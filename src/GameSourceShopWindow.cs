/*
 * Shop panel that trades the stored gold balance for in-level money or lives. Buy picks a pack
 * from the pressed button's name, reads its cost from ConstantManager and logs an analytics event
 * with the current level. If the balance is too low it hands off to GameWindow.BuyMoreMoney;
 * otherwise it deducts the cost, adds the pack to TempLevelController and refreshes the matching
 * GameWindow label. Show and Start open the panel with time frozen and screen sleep disabled, and
 * Exit hides it again.
 */
using UnityEngine;



public class GameSourceShopWindow : MonoBehaviour {

    public UILabel StarsCount;


    /// <summary>
    /// Takes the pressed button; a name from "1" to "5" selects the pack, and any other name
    /// returns before anything is logged or charged.
    /// </summary>
    private void Buy(GameObject btn) 
    {
        int price_gold = 0;
        int price_life = 0;
        int price_real_money = 0;

        switch (btn.name)
        {
            case "1":
                price_life = 1;
                price_real_money = ConstantManager.instance.Get("1_life");
                // The event is sent when the pack is chosen, before the balance check, so it is
                // logged even when the purchase is then refused.
                GameApi.FlurryLogEventWithParams("buy_1_life_pack", new System.Collections.Generic.Dictionary<string, string> { { "onlevel", GlobalDataKeeper.currentLevelNum.ToString() } });  
                break;
            case "2":
                price_life = 5;                
                price_real_money = ConstantManager.instance.Get("5_life");
                GameApi.FlurryLogEventWithParams("buy_5_life_pack", new System.Collections.Generic.Dictionary<string, string> { { "onlevel", GlobalDataKeeper.currentLevelNum.ToString() } });  
                break;
            case "3":
                price_gold = 20;
                price_real_money = ConstantManager.instance.Get("20_gold");
                GameApi.FlurryLogEventWithParams("buy_20_gold_pack", new System.Collections.Generic.Dictionary<string, string> { { "onlevel", GlobalDataKeeper.currentLevelNum.ToString() } });  
                break;
            case "4":
                price_gold = 50;
                price_real_money = ConstantManager.instance.Get("50_gold");
                GameApi.FlurryLogEventWithParams("buy_50_gold_pack", new System.Collections.Generic.Dictionary<string, string> { { "onlevel", GlobalDataKeeper.currentLevelNum.ToString() } });    
                break;
            case "5":
                price_gold = 100;
                price_real_money = ConstantManager.instance.Get("100_gold");
                GameApi.FlurryLogEventWithParams("buy_100_gold_pack", new System.Collections.Generic.Dictionary<string, string> { { "onlevel", GlobalDataKeeper.currentLevelNum.ToString() } });   
                break;
            default:
                return;
        }

        // For example, a cost of 30 against a balance of 20 is refused and nothing is deducted.
        if (price_real_money > GlobalDataKeeper.goldCount)
        {
            if (GameWindow.runtime != null)
            {
                gameObject.SetActive(false);
                Time.timeScale = 0;
                GameWindow.runtime.BuyMoreMoney();
            }
            return;
        }
        GlobalDataKeeper.goldCount -= price_real_money;

        if (price_gold > 0)
        {
            TempLevelController.runtime.Money += price_gold;
            GameWindow.runtime.money_lbl.text = TempLevelController.runtime.Money.ToString();
        }
        if (price_life > 0)
        {
            TempLevelController.runtime.lives += price_life;
            GameWindow.runtime.lives_lbl.text = TempLevelController.runtime.lives.ToString();
        }       
    }


    private void BuyMoreGold()
    {
        gameObject.SetActive(false);
        Time.timeScale = 0;
        GameWindow.runtime.BuyMoreMoney(); 
    }
    public void Show()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;        
        gameObject.SetActive(true);        
        Time.timeScale = 0;
    }

    /// <summary>
    /// The panel is always hidden, but unpausing, restoring sleep and closing the menu window are
    /// skipped while GameWindow reports the game as paused.
    /// </summary>
    private void Exit()
    {
        gameObject.SetActive(false);
        if (!GameWindow.runtime.isGamePaused)
        {
            GameWindow.runtime.SetPause(false);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            GameMenuController.runtime.CloseWindow();
        }        
    }

	void Start () {
        Show();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(gameObject.activeSelf)
            StarsCount.text = GlobalDataKeeper.goldCount.ToString();
	}
}
