using UnityEngine;
using System.Collections;

/// <summary>
/// Scene changes go through the "Preloader" scene, which shows the loading screen and then loads
/// levelToload (the level map when it is empty). Kept across scenes from the first load.
/// </summary>
public class AnimatedPreloader : MonoBehaviour
{
	public static string levelToload = string.Empty;

	private static AnimatedPreloader runtime;

	/// <summary>
	/// Frames the loading screen stays up.
	/// </summary>
	public int framesShown = 3;

	void Awake()
	{
		if (runtime != null && runtime != this)
		{
			Destroy(gameObject);
			return;
		}
		runtime = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded(int level)
	{
		if (runtime == this && Application.loadedLevelName == "Preloader")
			StartCoroutine(LoadTarget());
	}

	IEnumerator LoadTarget()
	{
		for (int i = 0; i < framesShown; i++)
			yield return null;

		string scene = string.IsNullOrEmpty(levelToload) ? "LevelSelect" : levelToload;
		levelToload = string.Empty;
		Application.LoadLevel(scene);
	}

	public static void LoadLevel(string scene)
	{
		levelToload = scene;
		Application.LoadLevel("Preloader");
	}

	/// <summary>
	/// The same, with an interstitial ad first, unless ads are off (a paid build, or a large star
	/// pack bought).
	/// </summary>
	public static void LoadLevelWithCartboost(string scene)
	{
		if (GameApi.IsFreeGame && RuntimeGDK.runtime.ChartboostEnable != 1)
			ChartboostAndroid.showInterstitial("Default");
		LoadLevel(scene);
	}
}
