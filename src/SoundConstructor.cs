using UnityEngine;
using System.Linq;

/// <summary>
/// The game's sound entry point. It plays through SoundController's pools: clips in
/// SoundController.music play as music, the rest as sounds. The two volumes are kept in
/// PlayerPrefs and set on the pools' AudioSources.
/// </summary>
public class SoundConstructor : MonoBehaviour
{
	public static SoundConstructor runtime;

	private float _soundVolume = 1f;
	private float _musicVolume = 1f;
	private SoundController _appliedTo;

	void Awake()
	{
		if (runtime != null && runtime != this)
		{
			Destroy(gameObject);
			return;
		}
		runtime = this;
		DontDestroyOnLoad(gameObject);
		_soundVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
		_musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
	}

	bool IsMusic(string soundName)
	{
		return SoundController.runtime != null && SoundController.runtime.music.Any(a => a.name.ToLower() == soundName.ToLower());
	}

	public bool SoundPlay(string soundName, bool isLooped = false)
	{
		ApplyVolumes(false);
		if (IsMusic(soundName))
		{
			SoundController.MusicPlay(soundName);
			return true;
		}
		return SoundController.SoundPlay(soundName, isLooped);
	}

	public bool SoundStop(string soundName)
	{
		if (IsMusic(soundName))
		{
			SoundController.MusicStop(soundName);
			return true;
		}
		return SoundController.SoundStop(soundName);
	}

	/// <summary>
	/// Stops every sound that plays; music goes on.
	/// </summary>
	public void StopSounds()
	{
		foreach (AudioSource source in Sources("Sound"))
			source.Stop();
	}

	public float GetCurrentSoundVolume()
	{
		return _soundVolume;
	}

	public float GetCurrentMusicVolume()
	{
		return _musicVolume;
	}

	public void SetSoundVolume(float volume)
	{
		_soundVolume = volume;
		PlayerPrefs.SetFloat("SoundVolume", volume);
		ApplyVolumes(true);
	}

	public void SetMusicVolume(float volume)
	{
		_musicVolume = volume;
		PlayerPrefs.SetFloat("MusicVolume", volume);
		ApplyVolumes(true);
	}

	AudioSource[] Sources(string folder)
	{
		if (SoundController.runtime == null)
			return new AudioSource[0];
		Transform t = SoundController.runtime.transform.FindChild(folder);
		return t == null ? new AudioSource[0] : t.GetComponentsInChildren<AudioSource>(true);
	}

	/// <summary>
	/// Sets the volumes on the pools, again whenever a new SoundController has built them.
	/// </summary>
	void ApplyVolumes(bool force)
	{
		if (!force && _appliedTo == SoundController.runtime)
			return;
		_appliedTo = SoundController.runtime;
		foreach (AudioSource source in Sources("Sound"))
			source.volume = _soundVolume;
		foreach (AudioSource source in Sources("Music"))
			source.volume = _musicVolume;
	}
}
