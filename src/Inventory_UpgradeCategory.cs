/*
 * A category button in the upgrades panel. A click plays a sound and reports this category to
 * WindowInventory. The category also passes info refreshes to its listed upgrade items and plays
 * the purchase effect on the selected ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory_UpgradeCategory : MonoBehaviour
{
	public UISprite icon;
	public UISprite sprite_selection;


	public GameObject upgradesItemsParent;
	
	public List<Inventory_UpgradeItem> upgradesItems;

	
	private bool _isSelected;


	public bool isSelected 
	{
		get { return this._isSelected; }
		set
		{
			this._isSelected = value;
			sprite_selection.gameObject.SetActive(_isSelected);
		
		
		}

	}

	public void OnClick()
	{
		SoundConstructor.runtime.SoundPlay("FlagButton", false);
		WindowInventory.runtime.btnUpgradeCategoryClicked(this);
		
	}

	public void updateItemsInfo()
	{
		foreach (var upgradesItem in upgradesItems) {
			upgradesItem.updateInfo();
		}
	}

	public void BuyEffect()
	{
		foreach (var upgradesItem in upgradesItems) {
			if (upgradesItem.isSelected) {
				upgradesItem.BuyEffect();
			}
		}
	}
}
