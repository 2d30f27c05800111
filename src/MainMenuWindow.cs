/*
 * Runs the main menu over the level map. Awake sets the static reference, restores normal time
 * scale and picks a localized title sprite. OnEnable hides the level-select UI until Play is
 * clicked, and Start places the map appearance animation depending on whether a first session or a
 * return from a level is flagged. The remaining handlers post to social networks.
 */
using UnityEngine;

public class MainMenuWindow : BaseWindow
{
	public static MainMenuWindow runtime;

	public UISprite Title;

	public GameObject MoreGameButton;
	public Renderer SetRen;

	LevelButton btnLevel_1;

	void Awake()
	{
		runtime = this;
		Time.timeScale = 1f;

		// Changes the shared material, so every renderer using it gets this render queue.
		SetRen.sharedMaterial.renderQueue = 3002;

		SetTitleImage(Localization.instance.currentLanguage);
	}

	public void SetTitleImage(string localize)
	{
		// Any language other than exactly "Russian" gets the second logo.
		if (localize == "Russian")
		{
			Title.spriteName = "dos_logo_1";
		}
		else
		{
			Title.spriteName = "dos_logo_2";
		}
	}

	void PlayClick()
	{
		LevelSelectWindow.runtime.UiObjectsSetActive(true);
		LevelSelectWindow.runtime.ShowInfoMessage();
		// The button found in OnEnable gets its info message check with true here, against false
		// when the menu is shown.
		if (btnLevel_1 != null){
			btnLevel_1.CheckInfoMessage(true);
		}

		MoreGameButton.SetActive(false);
		GetComponent<MapAppearingAnim>().playAnim(false);
	}

	void OnEnable()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		MoreGameButton.SetActive (true);
		LevelSelectWindow.runtime.UiObjectsSetActive(false);

		btnLevel_1 = GameObject.Find("LevelButton_01").GetComponent<LevelButton>();
		if (btnLevel_1 != null){
			btnLevel_1.CheckInfoMessage(false);
		}
	}

	protected override void Start()
	{
		base.Start();

		if (RuntimeGDK.runtime.isMustShowFirstSessionAnim){
			GetComponent<MapAppearingAnim>().Reset(true, false);
			LevelSelectWindow.runtime.centerOnObject(GetComponent<MapAppearingAnim>().go_mapCenterOnPoint, 1000, 0.1f);
			// On the first session, map dragging stays off while the appearance animation plays.
			LevelSelectWindow.runtime.GetComponentInChildren<UIDraggablePanel>().enabled = false;
		}
		else{
			if(RuntimeGDK.runtime.isFromLevel){
				GetComponent<MapAppearingAnim>().Reset(true, false);
				LevelSelectWindow.runtime.centerOnObject(GetComponent<MapAppearingAnim>().go_mapCenterOnPoint, 1000, 0.1f);

				MenuController.runtime.OpenWindow(0);
				LevelSelectWindow.runtime.UiObjectsSetActive(true);
			}
			else{
				GetComponent<MapAppearingAnim>().Reset(false, false);
				LevelSelectWindow.runtime.centerOnObject(GetComponent<MapAppearingAnim>().go_mapCenterOnPoint, 1000, 0.1f);
			}
		}

		// Cleared after use, so the return-from-level layout applies only to the first Start after
		// coming back.
		RuntimeGDK.runtime.isFromLevel = false;
	}

	void btnTFClicked()
	{
		SocialNetwork.TellFriends();
	}

	void btnFBClicked()
	{
		SocialNetwork.Instance.FacebookPost(SocialNetworkMessages.FacebookStartMessage);
	}

	void btnTWClicked()
	{
		SocialNetwork.Instance.TwitterPost(SocialNetworkMessages.TwitterStartMessage);
	}

	void OnDestroy()
	{
		// Cleared only while it still points here, so a newer instance's reference is kept.
		if(runtime == this)
			runtime = null;
	}
}
