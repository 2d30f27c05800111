// Stand-ins for the Prime31 Android plugins: Etcetera (local notifications, alerts, share and mail
// sheets), Facebook and Twitter sign-in (always signed out), Google in-app billing (always unpaid,
// unless a test sets it) and Tapjoy's offerwall. What the device would show is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroid
{
    public class Notification
    {
        public int id;
        public long secondsFromNow;
        public string title;
        public string subtitle;
    }

    /// <summary>The notifications scheduled now, in order.</summary>
    public static List<Notification> scheduled = new List<Notification>();
    static int nextId;

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
    {
        var n = new Notification { id = ++nextId, secondsFromNow = secondsFromNow, title = title, subtitle = subtitle };
        scheduled.Add(n);
        Console.WriteLine("[notification in " + TimeSpan.FromSeconds(secondsFromNow) + "] " + subtitle);
        return n.id;
    }

    public static void cancelNotification(int notificationId) { scheduled.RemoveAll(n => n.id == notificationId); }
    public static void cancelAllNotifications() { scheduled.Clear(); }
    public static void showAlert(string title, string message, string positiveButton) { Console.WriteLine("[alert] " + title + ": " + message); }
    public static void shareWithNativeShareIntent(string text, string subject, string chooserText) { Console.WriteLine("[share] " + subject + ": " + text); }
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) { Console.WriteLine("[mail] " + toAddress + ": " + subject); }
}

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;
    public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;

    internal static void LoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }
}

public static class FacebookAndroid
{
    public static bool isSessionValid() { return false; }

    /// <summary>
    /// Fails at once, inside this call, whereas the Android plugin opens the sign-in and reports
    /// the result through its manager on a later frame; isSessionValid is always false here.
    /// </summary>
    public static void loginWithReadPermissions(string[] permissions)
    {
        Console.WriteLine("[facebook] sign-in is not available");
        FacebookManager.LoginFailed("not signed in");
    }

    /// <summary>
    /// Empty: no dialog opens and shareDialogSucceededEvent is never raised.
    /// </summary>
    public static void showFacebookShareDialog(Dictionary<string, object> parameters) { }
}

public static class TwitterManager
{
    public static event Action<bool> tweetSheetCompletedEvent;

    internal static void Completed(bool ok) { if (tweetSheetCompletedEvent != null) tweetSheetCompletedEvent(ok); }
}

public static class TwitterAndroid
{
    public static bool isLoggedIn() { return false; }

    public static void showTweetSheet(string message)
    {
        Console.WriteLine("[twitter] sign-in is not available");
        TwitterManager.Completed(false);
    }
}

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price = "";
    public string priceCurrencyCode = "";
}

/// <summary>The plugin's manager object: the store's answers to a purchase or a consume reach the game through it on a later frame.</summary>
public class GoogleIABManager : MonoBehaviour
{
    static GoogleIABManager instance;
    static List<Action> answers = new List<Action>();

    internal static void Answer(Action a)
    {
        if (instance == null)
        {
            instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        answers.Add(a);
    }

    void Update()
    {
        List<Action> now = answers.ToList();
        answers.Clear();
        now.ForEach(a => a());
    }

    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Inventory(List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(), skus); }
    internal static void PurchaseFailed(string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(e); }
    internal static void Purchased(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void Consumed(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
}

/// <summary>Lists the products asked for (with no price) and answers every purchase unpaid.</summary>
public static class GoogleIAB
{
    static bool paid;

    /// <summary>For tests only: makes the next purchases succeed (true) or fail again (false).</summary>
    public static void TestAnswerPaid(bool value) { paid = value; }

    public static void init(string publicKey) { }

    /// <summary>
    /// Answers inside this call with no owned purchases and empty prices, unlike the store, which
    /// answers later through the plugin's manager object.
    /// </summary>
    public static void queryInventory(string[] skus) { GoogleIABManager.Inventory(skus.Select(s => new GoogleSkuInfo { productId = s }).ToList()); }

    public static void purchaseProduct(string sku)
    {
        Console.WriteLine("[billing] " + sku + ": " + (paid ? "paid" : "payment declined"));
        if (paid) GoogleIABManager.Answer(() => GoogleIABManager.Purchased(new GooglePurchase { productId = sku }));
        else GoogleIABManager.Answer(() => GoogleIABManager.PurchaseFailed("payment declined"));
    }

    /// <summary>
    /// While purchases are unpaid no answer comes at all, not even consumePurchaseFailedEvent,
    /// which the plugin raises when a consume fails.
    /// </summary>
    public static void consumeProduct(string sku)
    {
        if (paid) GoogleIABManager.Answer(() => GoogleIABManager.Consumed(new GooglePurchase { productId = sku }));
    }
}

/// <summary>Offerwall stand-in: the player has earned no points.</summary>
public static class TapjoyAndroid
{
    public static void init(string appId, string secretKey) { }
    public static void getTapPoints() { Console.WriteLine("[tapjoy] 0 points"); }
}
