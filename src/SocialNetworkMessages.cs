using UnityEngine;

/// <summary>
/// Texts for sharing and for the come-back reminders, in the current language. In the win
/// messages, &lt;1&gt; is the mode, &lt;2&gt; the level and &lt;3&gt; the value.
/// </summary>
public static class SocialNetworkMessages
{
	public static string GameLink { get { return "https://play.google.com/store/apps/details?id=" + GameApi.BundleId; } }
	public static string ImageLink { get { return GameLink; } }
	public static string FacebookStartMessage { get { return Localization.Localize("share_start"); } }
	public static string TwitterStartMessage { get { return Localization.Localize("share_start") + " " + GameLink; } }
	public static string FacebookWinMessage { get { return Localization.Localize("share_win"); } }
	public static string TwitterWinMessage { get { return Localization.Localize("share_win") + " " + GameLink; } }
	public static string Day1 { get { return Localization.Localize("notify_day1"); } }
	public static string Day3 { get { return Localization.Localize("notify_day3"); } }
	public static string Day7 { get { return Localization.Localize("notify_day7"); } }
	public static string Day15 { get { return Localization.Localize("notify_day15"); } }
	public static string Day30 { get { return Localization.Localize("notify_day30"); } }
	public static string ReanimateMessage { get { return Localization.Localize("notify_reanimate"); } }

	public static string HeroName(string heroName)
	{
		return Localization.Localize(heroName);
	}
}
