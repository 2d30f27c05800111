/*
 * Language picker that steps through LanguageList with wrap-around, applies the chosen language to
 * Localization, saves it under the GameLanguage preference and shows the matching flag sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeLanguageController : MonoBehaviour {

	public UISprite LanguageFlag;
	public string[] LanguageList =new string[]{"Russian","English","German"}; 
	public UILabel language;
	Dictionary<string,string> LanguageMasInfo = new Dictionary<string, string>(){{"Russian","ru"},{"English","en"},{"German","de"}};
	private int _currentIndex;
	// Use this for initialization
	void Start () {
		// If the current language is not in the list, ChangeIndex is never called, so nothing is
		// displayed or saved.
		string languageName = Localization.instance.currentLanguage;

		for (int i = 0; i < LanguageList.Length; i++) {
			string langName = LanguageList[i];

			if(langName == languageName)
			{
				ChangeIndex(i);
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void ChangeLanguageNext()
	{
		ChangeIndex (_currentIndex + 1);
	}

	private void ChangeLanguageBack()
	{
		ChangeIndex (_currentIndex - 1);
	}

	void ChangeIndex (int index)
	{
		// Steps of one wrap around: 3 becomes 0, and -1 becomes the last index, 2.
		if (index >= LanguageList.Length)
			{
				_currentIndex = 0;
			}
		else if(index < 0)
			{
				_currentIndex = LanguageList.Length-1;
			}
		else
			{
				_currentIndex = index;
			}

		language.text = Localization.Localize(LanguageList[_currentIndex]);

		// Names without a flag code only update the label.
		if (!LanguageMasInfo.ContainsKey(LanguageList[_currentIndex]))
			return;

		Localization.instance.currentLanguage = LanguageList[_currentIndex];
		PlayerPrefs.SetString("GameLanguage",LanguageList[_currentIndex]);

		if (MainMenuWindow.runtime != null)
						MainMenuWindow.runtime.SetTitleImage(Localization.instance.currentLanguage);
		//русский - ru
		//английский - en
		//немецкий - de
		LanguageFlag.spriteName = LanguageMasInfo [LanguageList [_currentIndex]];
		
		LanguageFlag.MakePixelPerfect();
		// The name is set again after the switch so it appears in the newly active language.
		language.text = Localization.Localize(LanguageList[_currentIndex]);
	}
}
