/*
 * Lose screen that stops the game music, plays the lose sound, picks a tip and logs the loss to
 * analytics when it starts. Its buttons return to the hero shop or reload the current scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class LooseWindow : BaseWindow
{

	public UILabel lbl_randomTip;

	protected override void Start()
	{
		base.Start();
		SoundConstructor.runtime.SoundStop("Game_Music");
		SoundConstructor.runtime.SoundPlay("Loose", false);
		// The first loss always shows tip 5. Later losses pick tips 1 to 10, because the integer
		// Random.Range excludes its upper bound of 11.
		if (PlayerPrefsX.GetBool("not_first_lose"))
		{
						lbl_randomTip.getLocalize(true).key = "tip_description_" + UnityEngine.Random.Range(1,11);
					}
		else
		{
			lbl_randomTip.getLocalize(true).key = "tip_description_5";
		}
		lbl_randomTip.getLocalize(true).Localize();
		PlayerPrefsX.SetBool("not_first_lose", true);

		// Play time is measured from GameWindow's beginTime, which is then reset to now so the
		// next attempt is timed from this point.
		TimeSpan delta= DateTime.Now.Subtract(GameWindow.runtime.beginTime);
		GameWindow.runtime.beginTime = DateTime.Now;
		Dictionary<string, string> logFlurryArgs = new Dictionary<string, string>
			{
				{"mode ",Common.getLoadedLevelInfo().mode.ToString()},
				{"time",delta.ToString()},
				{"level",GlobalDataKeeper.currentLevelNum.ToString()}
			};
		GameApi.FlurryLogEventWithParams("lose_level", logFlurryArgs);

		Dictionary<string, string> logFlurryArgsLevel = new Dictionary<string, string>();
		switch(Common.getLoadedLevelInfo().mode)
		{

		case LevelModeType.Normal:
			logFlurryArgsLevel.Add("normal_lose",GlobalDataKeeper.currentLevelNum.ToString());
			break;
		case LevelModeType.OneLife:
			logFlurryArgsLevel.Add("one_life_lose",GlobalDataKeeper.currentLevelNum.ToString());
			break;
		// Any mode other than Normal and OneLife is logged under one_wave_lose.
		default:
			logFlurryArgsLevel.Add("one_wave_lose",GlobalDataKeeper.currentLevelNum.ToString());
				break;
		}


		GameApi.FlurryLogEventWithParams("Levels_storage", logFlurryArgsLevel);

		// A RateIndex of -1 is left as it is; any other value is reset to 0.
		int rateIndex = RuntimeGDK.runtime.RateIndex;
				if (rateIndex != -1)
						RuntimeGDK.runtime.RateIndex = 0;
	}


	public void btnMainMenuClick()
	{
		// Time.timeScale is restored to 1 before the scene changes, in case play was slowed or
		// stopped.
		Time.timeScale = 1;
				RuntimeGDK.LoadHeroShop();
			}

	public void btnRetryClick()
	{
		AnimatedPreloader.LoadLevelWithCartboost(Application.loadedLevelName);
	}
}
