// Stand-ins for the ad (Chartboost) and analytics (Flurry) services: an ad is only a printed line, and
// events are only kept in memory.
using System;
using System.Collections.Generic;

public static class ChartboostAndroid
{
    public static void init(string appId, string appSignature) { }
    public static void showInterstitial(string location) { Console.WriteLine("[ad] interstitial " + location); }
}

public static class FlurryAndroid
{
    /// <summary>Every event logged, with its parameters.</summary>
    public static List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void onStartSession(string apiKey) { }
    public static void logEvent(string name) { logEvent(name, new Dictionary<string, string>()); }
    public static void logEvent(string name, Dictionary<string, string> parameters) { events.Add(new KeyValuePair<string, Dictionary<string, string>>(name, parameters)); }
}
