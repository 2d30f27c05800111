using UnityEngine;

/// <summary>
/// Represents category button across items upgradation groups, like "deffences", "melee", "artifacts", ..., and changes upgradation setn in shop floor (among those non-uniformly situated shop SFX items).
/// </summary>
public class Inventory_ItemCategory : MonoBehaviour
{
	#region Serialized properties
	public UISprite icon;
	public WindowInventory.ItemsCategories category;
	#endregion
	
	#region Public members
	private bool _isSelected = false;
	public bool isSelected
	{
		get { return _isSelected; }
		set
		{
			// The sprite is changed immediately on every set, even when the value is unchanged.
			_isSelected = value;
			if (_isSelected)
				icon.spriteName = "button_upgrade_1_click";
			else
				icon.spriteName = "button_upgrade_1";
			icon.MakePixelPerfect();
		}
	}
	
	public void OnClick()
	{
		SoundConstructor.runtime.SoundPlay("ZakladkaShop", false);
		// Clicks go to the potions window while it exists, and otherwise to the inventory window.
		if (WindowPotions.runtime != null)
		{
			WindowPotions.runtime.btnItemCategoryClicked(this);
		}
		else 
		{
			WindowInventory.runtime.btnItemCategoryClicked(this);
		}
	}
	#endregion
}
