using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's entry to the outside services: Flurry analytics, Tapjoy, Chartboost ads, Google
/// billing and the network check.
/// </summary>
public static class GameApi
{
	public static string GameName = "Tower Defence";
	public static string BundleId = "com.example.towerdefence";
	public static string SupportMail = "support@example.com";
	public static bool IsFreeGame = true;
	public static bool isGoogleBilling = true;

	static string flurryKey;
	static string tapjoyId;
	static string chartboostId;
	static string billingKey;

	/// <summary>
	/// Star packs by the name of their shop button, to the billing product id.
	/// </summary>
	public static Dictionary<string, string> ProductsNames = new Dictionary<string, string>();

	/// <summary>
	/// The products the store knows, null until InitStoreKit has had its answer.
	/// </summary>
	public static List<GoogleSkuInfo> ProductsInfo;

	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> OnInventorySucceededEvent;

	public static void InitializeApiIds()
	{
		flurryKey = "flurry";
		tapjoyId = "tapjoy";
		chartboostId = "chartboost";
		billingKey = "billing";
		ProductsNames = new[] { "150", "400", "1150", "2500", "5500", "15000" }.ToDictionary(a => a, a => "stars_" + a);
	}

	public static void InitializeFlurry()
	{
		FlurryAndroid.onStartSession(flurryKey);
	}

	public static void InitializeTabjoy()
	{
		TapjoyAndroid.init(tapjoyId, tapjoyId);
	}

	public static void InitializeChartBoost()
	{
		ChartboostAndroid.init(chartboostId, chartboostId);
	}

	public static void InitStoreKit()
	{
		GoogleIABManager.queryInventorySucceededEvent -= InventorySucceeded;
		GoogleIABManager.queryInventorySucceededEvent += InventorySucceeded;
		GoogleIAB.init(billingKey);
		GoogleIAB.queryInventory(ProductsNames.Values.ToArray());
	}

	static void InventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		ProductsInfo = skus;
		if (OnInventorySucceededEvent != null)
			OnInventorySucceededEvent(purchases, skus);
	}

	public static void FlurryLogEvent(string eventName)
	{
		FlurryAndroid.logEvent(eventName);
	}

	public static void FlurryLogEventWithParams(string eventName, Dictionary<string, string> parameters)
	{
		FlurryAndroid.logEvent(eventName, parameters);
	}

	public static bool CheckForInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// The same, telling the player when there is no connection.
	/// </summary>
	public static bool CheckForInternetConnectionWithNatification()
	{
		if (CheckForInternetConnection())
			return true;
		EtceteraAndroid.showAlert(GameName, Localization.Localize("no_internet"), "OK");
		return false;
	}
}
