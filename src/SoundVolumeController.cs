/*
 * Shows the stored sound or music volume on a slider and writes slider changes back through
 * SoundConstructor.
 */
using UnityEngine;

public class SoundVolumeController : MonoBehaviour
{
	public SoundVolumeType SoundVolumeType;
	public UISlider Slider;

	private bool isLoad = false;

	void Start()
	{
		Slider.sliderValue = (SoundVolumeType == SoundVolumeType.Sound)
			                     ? SoundConstructor.runtime.GetCurrentSoundVolume()
			                     : SoundConstructor.runtime.GetCurrentMusicVolume();
		isLoad = false;
	}

	void Update()
	{
		// isLoad stays false until the first Update, so slider changes notified while Start sets
		// the value are ignored.
		if (!isLoad)
			isLoad = true;
	}

	void OnSliderChange()
	{
		if(isLoad == false)
			return;

		if (SoundVolumeType == SoundVolumeType.Sound)
			SoundConstructor.runtime.SetSoundVolume(Slider.sliderValue);
		else
			SoundConstructor.runtime.SetMusicVolume(Slider.sliderValue);
	}	
}
