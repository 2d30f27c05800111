/*
 * Keeps one persistent instance that builds pools of AudioSources for each music and sound clip,
 * held in static dictionaries keyed by lower-cased clip name. SoundPlay starts the first idle
 * source in a pool, so copies of one sound can overlap, and SoundStop stops the first playing one.
 * Music always uses a pool's first source, and curMusicName tracks the current track. The static
 * on/off flags are set true only in Init, so calls made before the first Awake play nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundController: BaseObject {

	/// <summary>
	/// This is the pool size per clip, so a ninth simultaneous request for one sound returns false.
	/// </summary>
	public const int maxSourcesPerSound = 8;

	public static SoundController runtime;

	public enum soundName
	{
		ach,
		buttonclick,
	}

	public enum musicName
	{
		mainTheme,
		win,
		loose,
		menuTheme,
	}
	
	static bool isSoundOn    = false;
	static bool isMusicOn    = false;

	public AudioClip[]  music;
	public AudioClip[]  sound;
	
	static Dictionary<string, List<AudioSource>> soundDict = new Dictionary<string, List<AudioSource>>();
	static Dictionary<string, List<AudioSource>> musicDict = new Dictionary<string, List<AudioSource>>();

	public AudioSource source;

	/// <summary>
	/// Lower-cased name of the track MusicPlay last chose; empty means none.
	/// </summary>
	static string curMusicName = "";
	// Use this for initialization
	void Awake () 
	{
		// A later instance (each level makes one) replaces runtime and clears the static pools in
		// Init; the earlier one goes, with the music it plays.
		if (runtime != null && runtime != this)
			Destroy(runtime.gameObject);
		runtime = this;
		DontDestroyOnLoad(gameObject);
		Init ();
	}

	void Init()
	{
		// The holder objects are children of this persistent object, so the pooled sources survive
		// scene loads with it.
		GameObject musicFolder = new GameObject("Music");
		GameObject soundFolder = new GameObject("Sound");
		
		musicFolder.transform.parent = transform;
		soundFolder.transform.parent = transform;
		
		soundDict.Clear ();
		musicDict.Clear ();

		foreach (AudioClip mus in music)
			AddNewClip(mus, musicFolder.transform, musicDict);
		
		foreach (AudioClip sou in sound)
			AddNewClip(sou, soundFolder.transform, soundDict);

		curMusicName = "";
		isSoundOn    = true;
		isMusicOn    = true;
	}

	void AddNewClip(AudioClip clip, Transform parent, Dictionary<string, List<AudioSource>> container)
	{
		List<AudioSource> sounds = new List<AudioSource>();

		for(int i = 0; i < maxSourcesPerSound; i++)
		{
			GameObject tmpSound  = new GameObject(clip.name + "_" + i);
			tmpSound.transform.parent = parent;

			AudioSource source = tmpSound.AddComponent<AudioSource>();
			source.clip = clip;
			source.playOnAwake = false;
			source.volume = 1;
			// Sources default to looping; SoundPlay resets loop on each call, and music keeps
			// looping unless MusicPlay changes it.
			source.loop = true;
			sounds.Add (source);
		}

		// Keys are lower-cased, so lookups ignore case, and a later clip with the same name
		// replaces the earlier pool.
		container [clip.name.ToLower ()] = sounds;
	}

	public static bool SoundPlay(soundName sName)
	{
		return SoundPlay (sName.ToString(), false);
	}

	public static bool SoundPlay(string sName, bool isLooped = false)
	{
		if(!isSoundOn)
			return false;

		if (!soundDict.ContainsKey (sName.ToLower ()))
			return false;
		foreach(AudioSource sound in soundDict[sName.ToLower()])
		{
			if(!sound.isPlaying)
			{
				sound.Play();
				sound.loop = isLooped;
				return true;
			}
		}

		return false;
	}

	public static bool SoundStop(string sName)
	{
		if(!isSoundOn)
			return false;
		
		if (!soundDict.ContainsKey (sName.ToLower ()))
			return false;
		foreach(AudioSource sound in soundDict[sName.ToLower()])
		{
			if(sound.isPlaying)
			{
				sound.Stop();
				return true;
			}
		}
		
		return false;
	}
	
	public static void MusicPlay(musicName mName)
	{
		MusicPlay (mName.ToString (), true);
	}

	public static void MusicPlay(string mName, bool mustStopPrev = true)
	{
		if(!isMusicOn)
		{
			curMusicName = mName.ToLower ();
			return;
		}
		
		// Requesting the track already playing does nothing, so it isn't restarted.
		if (curMusicName == mName.ToLower () && musicDict.ContainsKey (mName.ToLower ()) && musicDict[mName.ToLower ()][0].isPlaying)
			return;

		//statement for stop current music playing if the new music has started playing
		if (curMusicName != "" && mustStopPrev)
						MusicStop (curMusicName);
	
		if(mustStopPrev)
			curMusicName = mName.ToLower ();
		
		// With mustStopPrev false, the clip plays over the current track once at half volume and
		// curMusicName stays unchanged.
		if (!mustStopPrev && musicDict.ContainsKey (mName.ToLower ()))
		{
			//for fast turning off the music (after end diolog for example) making loop = false
			musicDict [mName.ToLower ()][0].loop = false;
			musicDict [mName.ToLower ()][0].volume = .5f;
		}

		if (!musicDict.ContainsKey (mName.ToLower ()))
			return;

		musicDict[mName.ToLower ()][0].Play ();

	}
	
	public static void MusicStop(musicName mName)
	{
		if(!isMusicOn)
			return;
		
		MusicStop(mName.ToString ());

	}
	
	public static void MusicStop(string mName)
	{
		if(!isMusicOn ||               //if music is off we haven't sound
		   !musicDict.ContainsKey(mName.ToLower ()))  //if music haven't sound we return
			return;
		
		musicDict[mName.ToLower ()][0].Stop ();
	}
}
