using UnityEngine;
using System.Linq;

/// <summary>
/// Represents item template in inventory mode during selecting status (Among those items on bottom UI).
/// </summary>
public class Inventory_InventoryItem : Inventory_BaseItem
{
	public GameObject go_count;
	public UILabel lbl_count;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void handleItemInfoChanged()
	{
		if (itemInfo != null)
		{
			icon.spriteName = "Item_" + itemInfo.id;
			icon.MakePixelPerfect();
		}
		if (itemInfo != null)
		{
			go_count.SetActive(true);
			// The count is how many entries in buyedItems match this item's id, so duplicate
			// purchases are counted.
			lbl_count.text = ItemsKeeper.runtime.buyedItems.Where(a => a == itemInfo.id).Count().ToString();
		}
		else
		{
			go_count.SetActive(false);
		}
	}
	
	protected override bool isDragAvailable()
	{
		bool available = true;
		// Empty slots and potions can never be dragged. In Heroes mode, only items whose heroes
		// flags include the selected hero can be dragged.
		if (itemInfo == null || itemInfo.type == ItemType.Potion)
		{
			available = false;
		}
		else if (WindowInventory.runtime.selectedInfoTypeBtn.type == WindowInventory.ShowingInfoType.Heroes &&
				 ((itemInfo.heroes & WindowInventory.runtime.selectedHero.heroName) == 0))
		{
			available = false;
		}
		return available;
	}
	
	protected override void drop(Vector2 touchPos)
	{
		RaycastHit hit = new RaycastHit();
		if (UICamera.Raycast(UICamera.currentTouch.pos, out hit))
		{
			if ((hit.transform.parent.GetComponent<Inventory_EquippedItem>() != null) ||
				(hit.transform.GetComponent<Inventory_HeroVisual>() != null))
			{
				Debug.Log(hit.transform.gameObject.name);
				WindowInventory.runtime.equipItem(this);
			}
			else if ((hit.transform.parent.GetComponent<Inventory_ShopItem>() != null) ||
				(hit.transform.name == "shop_itemsPanel_Collider"))
			{
				Debug.Log(hit.transform.gameObject.name);
				// Dropping on the shop sells the item through the window's BtnSellClicked message.
				WindowInventory.runtime.SendMessage("BtnSellClicked");
			}
		}
	}
}
