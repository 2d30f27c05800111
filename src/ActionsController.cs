using UnityEngine;
using System;

/// <summary>
/// The daily reward: its window shows once a day has passed since the last reward was taken.
/// </summary>
public class ActionsController : MonoBehaviour
{
	public static ActionsController runtime;

	public GameObject winActionEveryDay;

	void Awake()
	{
		runtime = this;
	}

	void Start()
	{
		SyncDataTime();
	}

	/// <summary>
	/// Checks the time again, as after the game comes back from the background.
	/// </summary>
	public void SyncDataTime()
	{
		winActionEveryDay.SetActive(DateTime.Now >= RuntimeGDK.time_lastActionGain.AddDays(1));
	}

	void OnDestroy()
	{
		if (runtime == this)
			runtime = null;
	}
}
