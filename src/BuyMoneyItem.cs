/*
 * Handles one purchasable gold pack, identified by its object name, which keys both
 * GameApi.ProductsNames and WindowMoneyShop.Price. PressUp makes sure product data and this pack's
 * store price are loaded, then starts a Google purchase and sets a static lock shared by all
 * packs. The purchase-succeeded handler consumes the product, and the consume-succeeded handler
 * grants the gold, logs analytics and switches the pack from its first-buy bonus entry to its base
 * entry. The failure handlers clear the lock and hide the loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuyMoneyItem : MonoBehaviour {
	private float _money;
	public float Money
	{
		get
		{
			return _money;
		}
		set
		{
			_money = value;
			MoneyLabel.text = moneyPostfx+value;
		}
	}
	
	private int _stars;
	
	public int Stars
	{
		get
		{
			return _stars;
		}
		set
		{
			_stars = value;
		}
	}
	
	public GameObject ADSObj;

	/// <summary>
	/// Static, so while one pack's purchase is pending every pack ignores presses.
	/// </summary>
	public static bool purchaseActivate = false;
	public float MoneyViewCount;
	public int StarsViewCount;
	public string moneyPostfx = "$";
	public static bool InitPurchase = false;
	
	public UILabel MoneyLabel;
	public UILabel StarsLabel;
	public GameObject PayLoading;
	private bool InitPrice = false;
	// Use this for initialization

	void Awake () {
		// These stay subscribed from Awake until OnDestroy, so handlers also run while the object
		// is inactive; the success handlers compare the product ID with this pack's mapped ID, so
		// only the pack that was bought reacts.
		GoogleIABManager.purchaseFailedEvent += purchaseCancelledEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSuccessfulEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		GameApi.OnInventorySucceededEvent += InitProduct;
	}

	private void InitProduct (List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
	{
		InitInups();
	}
	
	protected void PressUp()
	{
		if(purchaseActivate)
			return;
		
		// check for internet connection. if not internet show message
		if (!GameApi.CheckForInternetConnectionWithNatification ())
		return;
		
		// With no product list yet, a press only starts store setup and tries to fill the price;
		// with a list but no price found for this pack, it retries the lookup. Either way, buying
		// needs a later press.
		if (GameApi.ProductsInfo == null || GameApi.ProductsInfo.Count == 0) {
			GameApi.InitStoreKit ();
			InitInups();
			return;
		} else if (GameApi.ProductsInfo != null && !InitPrice) {
			InitInups();
			return;
		}
		
		
		if(GameApi.isGoogleBilling)
		{
			PayLoading.SetActive(true);
			GoogleIAB.purchaseProduct(GameApi.ProductsNames[name]);
			purchaseActivate = true;
		}
	}

	void OnEnable()
	{
		// disable adobject if chartboost enabled or not free game
		if (RuntimeGDK.runtime.ChartboostEnable == 1 || !GameApi.IsFreeGame)
			AdsActiveFalse ();
		
		// Until the first purchase the "p" entry is used, e.g. pack "150" shows "150+75" and
		// grants 225; afterwards the base entry, which grants 150.
		if (RuntimeGDK.runtime.FirstBuyEnable) {
			StarsLabel.text = WindowMoneyShop.runtime.Price [gameObject.name].label;
			StarsViewCount =WindowMoneyShop.runtime.Price [gameObject.name].price;
		} else {
			StarsLabel.text = WindowMoneyShop.runtime.Price [gameObject.name+"p"].label;
			StarsViewCount = WindowMoneyShop.runtime.Price [gameObject.name+"p"].price;
		}
		if ((GameApi.ProductsInfo) == null)
			return;		
		if (GameApi.ProductsInfo != null && !InitPrice)
			InitInups();
	}
	
	/// <summary>
	/// Finds the store SKU matching this pack and shows its currency code, a space and its price;
	/// InitPrice stays false if no SKU matches, so PressUp keeps retrying the lookup instead of
	/// buying.
	/// </summary>
	private void InitInups()
	{
		if ((GameApi.ProductsInfo) == null)
			return;
		
		string gameId = name;
		string inupId = GameApi.ProductsNames[gameId];
		
		for (int i = 0; i < GameApi.ProductsInfo.Count; i++)
		{
			GoogleSkuInfo skuInfo = GameApi.ProductsInfo[i];
			if (skuInfo.productId == inupId)
			{
				moneyPostfx = skuInfo.priceCurrencyCode;
				MoneyLabel.text = moneyPostfx + " " + skuInfo.price;
				InitPrice = true;
				break;
			}
		}
	}	
	
	/// <summary>
	/// Runs on every pack for any failed consume and clears the shared lock.
	/// </summary>
	private void consumePurchaseFailedEvent (string obj)
	{
		purchaseActivate = false;
		PayLoading.SetActive(false);
		PayLoading.SetActive(false);
	}

	private void consumePurchaseSucceededEvent (GooglePurchase obj) //.consumePurchaseSucceededEvent
	{		
		if (obj.productId != GameApi.ProductsNames [gameObject.name])
			return;

		purchaseActivate = false;
		PayLoading.SetActive(false);
		PayLoading.SetActive(false);

		// Convert.ToInt32 rounds the float count. Packs above 300, e.g. "400" at 400 or 600, set
		// ChartboostEnable to 1 and hide the ad markers.
		GlobalDataKeeper.goldCount += System.Convert.ToInt32 (StarsViewCount);
		if ( StarsViewCount >300)
			{
				RuntimeGDK.runtime.ChartboostEnable = 1;
				AdsActiveFalse();
			}
		// The flag is still false here only for the first completed purchase, which is logged
		// under its own event and persisted.
		if(!RuntimeGDK.runtime.FirstBuyEnable){
			Dictionary<string, string> articleParams = new Dictionary<string, string>();
			articleParams.Add("package", StarsViewCount.ToString());
			articleParams.Add("level",  RuntimeGDK.runtime.levelToPlay.num.ToString());
			
			GameApi.FlurryLogEventWithParams ("first_star_buy", articleParams);
			PlayerPrefsX.SetBool("firstGoldBuyCompl",true);
		}
		else{
			Dictionary<string, string> articleParams = new Dictionary<string, string>();
			articleParams.Add("package", StarsViewCount.ToString());
			articleParams.Add("level",  RuntimeGDK.runtime.levelToPlay.num.ToString());
			GameApi.FlurryLogEventWithParams ("star_buy", articleParams);
		}
		// With the flag now set, the block below loads the base entry, so the pack's next purchase
		// grants the base amount.
		RuntimeGDK.runtime.FirstBuyEnable = true;

		if (RuntimeGDK.runtime.FirstBuyEnable) {
			StarsLabel.text = WindowMoneyShop.runtime.Price [gameObject.name].label;
			StarsViewCount =WindowMoneyShop.runtime.Price [gameObject.name].price;
		} else {
			StarsLabel.text = WindowMoneyShop.runtime.Price [gameObject.name+"p"].label;
			StarsViewCount = WindowMoneyShop.runtime.Price [gameObject.name+"p"].price;
		}
		WindowMoneyShop.runtime.SellFreeStarsMarker.SetActive(!RuntimeGDK.runtime.FirstBuyEnable);
		
		Dictionary<string, string> articleParm = new Dictionary<string, string>();
		// The key records whether a game window exists (inside a level) or not.
		articleParm.Add (GameWindow.runtime != null ? "on_level" : "on_inventory", StarsViewCount.ToString ());
		GameApi.FlurryLogEventWithParams ("Buy_Stars", articleParm);
		
		
		Dictionary<string, string> articlePar = new Dictionary<string, string>();
		
		// The mode chosen on the map, which is the loaded level's mode; the inventory has no level to look up.
		switch (Common.selectedLevelModType) {
		case LevelModeType.Normal:articlePar.Add("normal", GlobalDataKeeper.currentLevelNum.ToString());break;
		case LevelModeType.OneLife:articlePar.Add("one_life", GlobalDataKeeper.currentLevelNum.ToString());break;
		default :articlePar.Add("one_wave", GlobalDataKeeper.currentLevelNum.ToString());break;
		}
		articlePar.Add("all", GlobalDataKeeper.currentLevelNum.ToString());

		GameApi.FlurryLogEventWithParams ("Buy_Stars_onlevel", articlePar);
		OnEnable();
	}
	
	private void purchaseCancelledEvent (string obj) //.purchaseFailedEvent
	{
		purchaseActivate = false;
		PayLoading.SetActive(false);
		PayLoading.SetActive(false);
	}
	
	/// <summary>
	/// A successful purchase is consumed right away; gold is granted only after the consume
	/// succeeds.
	/// </summary>
	private void purchaseSuccessfulEvent (GooglePurchase obj)// .purchaseSucceededEvent
	{
		if (obj.productId != GameApi.ProductsNames [gameObject.name])
		return;
		
		string gameId = gameObject.name;
		string inupId = GameApi.ProductsNames[gameId];
		GoogleIAB.consumeProduct(inupId);
	}	
	
	/// <summary>
	/// Hides the ad marker on this pack and on every pack under the same parent.
	/// </summary>
	public void AdsActiveFalse()
	{
		ADSObj.SetActive (false);
		
		BuyMoneyItem[] elements = transform.parent.GetComponentsInChildren<BuyMoneyItem>();
		
		foreach (BuyMoneyItem item in elements) {
			item.ADSObj.SetActive (false);
		}
	}
	// Update is called once per frame
	
	void Update () {
	
	}
	void OnDestroy()
	{
		GoogleIABManager.purchaseFailedEvent -= purchaseCancelledEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSuccessfulEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

		GameApi.OnInventorySucceededEvent -= InitProduct;
		InitPurchase = false;
	}
}
