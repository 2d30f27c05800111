/*
 * One upgrade entry in the upgrades panel. updateInfo greys or restores the icon and step
 * background depending on whether every prerequisite upgrade is full, and lights one step sprite
 * per completed step. A click is passed to WindowInventory. BuyEffect spawns a sparks particle
 * effect under the selection sprite. That effect is destroyed when the item is deselected, when it
 * is spawned again, or when Update finds its particles have stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory_UpgradeItem : MonoBehaviour
{
	public UISprite icon;
	public UISprite steps_bg;
	public UISprite sprite_selection;
	
	private bool _isSelected;
	private bool _isAvailable;

	public List<UISprite> sprites_steps;

	public TrapsUpgrades upgradeType;

	/// <summary>
	/// The live sparks effect, or null while none is shown.
	/// </summary>
	public GameObject instantiate=null;

	public bool isSelected 
	{
		get { return this._isSelected; }
		set
		{
			this._isSelected = value;
			sprite_selection.gameObject.SetActive(_isSelected);
			if (!value && instantiate != null)
			{
				Destroy(instantiate);
			}
		}
	}
	public bool isAvailable 
	{
		get { return this._isAvailable; }
	}

	public void updateInfo()
	{
		Upgrade upgrade = RuntimeGDK.runtime.GetUpgrade(upgradeType);

		_isAvailable = true;
		foreach (var prewUpgrade in upgrade.previousUpgrades) {
			if (!RuntimeGDK.runtime.GetUpgradeIsFull(prewUpgrade)) {
				_isAvailable = false;
				break;
			}
		}

		var full = RuntimeGDK.runtime.GetUpgradeIsFull(upgradeType);

		if (_isAvailable) {
			icon.spriteName = icon.spriteName.Replace("_gray", string.Empty);
            steps_bg.spriteName = steps_bg.spriteName.Replace("_gray", "_blue");
		}
		else {
			// The gray suffix is appended only once, so repeated refreshes of an unavailable item
			// don't stack it.
			if (!icon.spriteName.EndsWith("_gray")) {
				icon.spriteName = icon.spriteName + "_gray";
			}
            steps_bg.spriteName = steps_bg.spriteName.Replace("_blue", "_gray");
		}

	    // Step sprite i uses variant 2 when the upgrade's step is above i, else variant 1. With
	    // step 2 and four sprites that gives 2, 2, 1, 1.
	    for (int i = 0; i < sprites_steps.Count; i++) {
			sprites_steps[i].spriteName = "upgrades_plus_"+(RuntimeGDK.runtime.GetUpgrade(upgradeType).step > i ? "2" : "1");
		}

	}

	void Update()
	{
		if (instantiate != null && !instantiate.particleSystem.isPlaying)
		{
			Destroy(instantiate);
		}
	}

	public void OnClick()
	{
		WindowInventory.runtime.btnUpgradeItemClicked(this);
		
	}

    public void BuyEffect()
    {
		if (instantiate != null)
		{
			Destroy(instantiate);
		}

		
        instantiate = (Instantiate(Resources.Load("Prefabs/Effects/sparksPartic")) as GameObject);
        instantiate.transform.parent = sprite_selection.transform;
        instantiate.transform.position = new Vector3(0, 0, -10);
        instantiate.renderer.sharedMaterial.renderQueue = 3002;
        instantiate.transform.localPosition = new Vector3(0, 0, 0);
        instantiate.transform.localScale = new Vector3(1, 1, 1);
	}
}
