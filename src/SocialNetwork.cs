using UnityEngine;

/// <summary>
/// Sharing, rating and support through the device: Facebook and Twitter posts need the player to
/// be signed in, and tell the player when the post fails.
/// </summary>
public class SocialNetwork
{
	private static SocialNetwork _instance;

	public static SocialNetwork Instance
	{
		get
		{
			if (_instance == null)
				_instance = new SocialNetwork();
			return _instance;
		}
	}

	public static void TellFriends()
	{
		EtceteraAndroid.shareWithNativeShareIntent(SocialNetworkMessages.TwitterStartMessage, GameApi.GameName, Localization.Localize("share"));
	}

	public static void TechSupport()
	{
		EtceteraAndroid.showEmailComposer(GameApi.SupportMail, GameApi.GameName + " " + RuntimeGDK.bundleVersion, string.Empty, false);
	}

	public static void RateApplication()
	{
		Application.OpenURL(SocialNetworkMessages.GameLink);
	}

	public void FacebookPost(string message)
	{
		if (!FacebookAndroid.isSessionValid())
			FacebookAndroid.loginWithReadPermissions(new string[] { "email" });
		if (!FacebookAndroid.isSessionValid())
		{
			EtceteraAndroid.showAlert("Facebook", Localization.Localize("post_failed"), "OK");
			return;
		}
		FacebookAndroid.showFacebookShareDialog(new System.Collections.Generic.Dictionary<string, object> { { "link", SocialNetworkMessages.GameLink }, { "description", message } });
	}

	/// <summary>
	/// The result comes as TwitterManager.tweetSheetCompletedEvent.
	/// </summary>
	public void TwitterPost(string message)
	{
		TwitterAndroid.showTweetSheet(message);
		if (!TwitterAndroid.isLoggedIn())
			EtceteraAndroid.showAlert("Twitter", Localization.Localize("post_failed"), "OK");
	}
}
