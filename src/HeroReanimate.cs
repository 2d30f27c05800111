using System;
using UnityEngine;

/// <summary>
/// Covers a dead hero with the time left until it revives by itself and the price of reviving it
/// now (RuntimeGDK.ReanimateHero, from the button's Reanimate message).
/// </summary>
public class HeroReanimate : MonoBehaviour
{
	public UILabel lbl_time;
	public UILabel lbl_price;

	private HeroState _state;

	public void Activate(HeroState state)
	{
		_state = state;
		gameObject.SetActive(true);
		UpdateInfo();
	}

	public void Deactivate()
	{
		_state = null;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (_state == null)
			return;

		// Reading isDead revives the hero once the wait is over.
		if (!_state.isDead)
			Deactivate();
		else
			UpdateInfo();
	}

	void UpdateInfo()
	{
		if (lbl_time != null)
		{
			TimeSpan left = _state.UnlockByTime();
			lbl_time.text = string.Format("{0:D2}:{1:D2}", (int)left.TotalMinutes, left.Seconds);
		}
		if (lbl_price != null)
			lbl_price.text = RuntimeGDK.runtime.prefab_Levels.price_HeroReanimate.ToString();
	}

	void Reanimate()
	{
		if (_state == null)
			return;

		RuntimeGDK.runtime.ReanimateHero(_state.Hero);
		if (!_state.isDead)
			Deactivate();
	}
}
