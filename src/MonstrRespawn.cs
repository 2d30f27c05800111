using UnityEngine;

/// <summary>
/// The marker on a spawn point. In its default view it only marks the point; otherwise it is the
/// next wave's start button, with icons for the enemy kinds to come and a fill for the time left.
/// </summary>
public class MonstrRespawn : MonoBehaviour
{
	/// <summary>
	/// World position of the spawn cell, kept when the marker is moved into GUI space.
	/// </summary>
	public Vector3 targetPos;
	public UIFilledSprite sprite_fill;
	public GameObject startWaveButton;
	public GameObject icon_fly;
	public GameObject icon_foot;
	public GameObject icon_boss;
	public GameObject icon_bomb;

	private bool _isDefault;

	public bool isDefault()
	{
		return _isDefault;
	}

	public void SetDefaultView(bool isDefaultView)
	{
		_isDefault = isDefaultView;
		startWaveButton.SetActive(!isDefaultView);
	}

	public void SetIcons(bool fly, bool foot, bool boss, bool bomb)
	{
		icon_fly.SetActive(fly);
		icon_foot.SetActive(foot);
		icon_boss.SetActive(boss);
		icon_bomb.SetActive(bomb);
	}
}
