using UnityEngine;

/// <summary>
/// Represents item template in equipment mode during selecting status (Among those items on bottom UI).
/// </summary>
public class Inventory_EquippedItem : Inventory_BaseItem
{
	public ItemType type;
		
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
	}
	protected override bool isDragAvailable()
	{
		return true;
	}
	protected override void drop(Vector2 touchPos)
	{
		RaycastHit hit = new RaycastHit();
		if (UICamera.Raycast(UICamera.currentTouch.pos, out hit))
		{
			// Dropping on any inventory slot, or on the inventory panel collider, unequips this
			// item.
			if ((hit.transform.parent.GetComponent<Inventory_InventoryItem>() != null) ||
				(hit.transform.name == "inventory_itemsPanel_Collider"))
			{
				Debug.Log(hit.transform.gameObject.name);
				WindowInventory.runtime.unequipItem(this);
			}
		}
	}
}
