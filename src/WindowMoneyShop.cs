/*
 * Runs the gold shop window, reachable through the static runtime, with a gold tab and a free-gold
 * tab. Price maps each pack's object name to its grant and label; the "p" entries are used until
 * the first purchase and give half again as much, e.g. 150 becomes 225. Update shows the current
 * gold each frame, and the first-buy bonus marker follows RuntimeGDK's FirstBuyEnable flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowMoneyShop : MonoBehaviour {
	
	public static WindowMoneyShop runtime;
	public UILabel StarsCount;
	public GameObject SellFreeStarsMarker;
	private float _scalePosition;
	public GameObject fbButton;

	public Dictionary<string, PriceInfo> Price = new Dictionary<string, PriceInfo>() { 
		 {"150",new PriceInfo(){price = 150 ,label = "150"}},
		 {"400",new PriceInfo(){price = 400,label = "300+100"}},
		 {"1150", new PriceInfo(){price = 1150,label = "750+400"}},
		 {"2500", new PriceInfo(){price = 2500,label = "1500+1000"}},
		 {"5500", new PriceInfo(){price = 5500,label = "3000+2500"}},
		 {"15000",new PriceInfo(){price = 15000,label = "7500+7500"}},
		 {"150p",new PriceInfo(){price = 225,label = "150+75"}},
		 {"400p",new PriceInfo(){price = 600,label = "400+200"}},
		 {"1150p",new PriceInfo(){price = 1725,label = "1150+575"}},
		 {"2500p",new PriceInfo(){price = 3750,label = "2500+1250"}},
		 {"5500p",new PriceInfo(){price = 8250,label = "5500+2750"}},
		 {"15000p",new PriceInfo(){price = 22500,label = "15000+7500"}}
		} ;

	public GameObject GoldShop;
	public GameObject FreeShop;

	public UICheckbox GoldBtn;
	public UICheckbox FreeBtn;
	// Use this for initialization

	void Awake () {
		runtime = this;
		_scalePosition = gameObject.transform.localPosition.y;
		// Opens on the gold tab; store setup starts here when product info is missing.
		buyGold();


		if (GameApi.ProductsInfo == null)
		{
			GameApi.InitStoreKit ();	
			return;		
		}

	}

	void Start () {
		fbButton.SetActive (GameApi.IsFreeGame);
	}

	void OnEnable () {
		SellFreeStarsMarker.SetActive(!RuntimeGDK.runtime.FirstBuyEnable);
	}
	
	public void Exit(){
		// SetPause(false) runs only inside a level whose game window is not already paused.
		if (GameWindow.runtime != null && !GameWindow.runtime.isGamePaused)
			GameWindow.runtime.SetPause (false);			
		
		gameObject.SetActive (false);
		
		GameMenuController.runtime.CloseWindow ();
		// Clears the static flag that each pack also resets when destroyed.
		BuyMoneyItem.InitPurchase = false;		
	}

	public void getFree ()
	{
		FreeShop.SetActive (true);
		GoldShop.SetActive (false);
		SellFreeStarsMarker.SetActive (false);
		// Asks Tapjoy for the current point balance when the free tab opens.
		TapjoyAndroid.getTapPoints ();
		GoldBtn.isChecked = false;
		FreeBtn.isChecked = true;
	}

	public void buyGold ()
	{
		SellFreeStarsMarker.SetActive(!RuntimeGDK.runtime.FirstBuyEnable);
		FreeShop.SetActive (false);
		GoldShop.SetActive (true);
		GoldBtn.isChecked = true;
		FreeBtn.isChecked = false;
	}
	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf && StarsCount != null) {
			StarsCount.text = GlobalDataKeeper.goldCount.ToString();
		}
	}

	void OnDestroy() 
	{
		runtime = null;
	}
}
