/*
 * Runs the potion shop window, a singleton set in Awake that shows the player's gold, lists
 * potions for the chosen category and handles buying. Item views are pooled: a view parented to
 * trans_ItemShopItemsInstancesParent is free, and one moved under the grid is in use. Their button
 * messages are enabled only while in use. Picking a category returns the grid's views to the pool
 * and refills the grid over several frames in showShopItems.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowPotions : MonoBehaviour
{
	#region Singleton

	public static WindowPotions runtime;

	#endregion

	public UILabel StarsCount;
	public GameObject shop_PanelLoading;
	
	public UIGrid itemShop_grid;
	public Transform trans_ItemShopItemsInstancesParent;

	[HideInInspector]
	public List<Inventory_ShopItem> itemShopItemsInstances;

	[HideInInspector]
	public Inventory_BtnInfoType selectedInfoTypeBtn;

	public List<Inventory_ItemCategory> btnsCategory;


	public void ExitInGame()
	{
		// The game is unpaused only if it was not already paused. NeverSleep keeps the screen on
		// during play.
		if (!GameWindow.runtime.isGamePaused)
		{
			GameWindow.runtime.SetPause(false);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		gameObject.SetActive(false);
		GameWindow.runtime.OnPotionsExit();

	}

	
	void Awake ()
	{
		runtime = this;
		// Views already under the pool parent, inactive ones included, seed the pool.
		// createShopItem clones the first of them, so at least one must exist.
		itemShopItemsInstances.AddRange(trans_ItemShopItemsInstancesParent.GetComponentsInChildren<Inventory_ShopItem>(true));
	}
	
	void Start () {
		btnItemCategoryClicked(btnsCategory[0]);
	}
	
	void Update () {
		if (gameObject.activeSelf && StarsCount != null) {
			StarsCount.text = GlobalDataKeeper.goldCount.ToString();
		}
	}

	Inventory_ShopItem getFreeShopItem()
	{

		// With no free view left, a new clone is made.
		Inventory_ShopItem res = itemShopItemsInstances.FirstOrDefault(a => a.transform.parent == trans_ItemShopItemsInstancesParent);

		if (res == null)
		{
			res = createShopItem();
		}

		res.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);

		return res;
	}

	Inventory_ShopItem createShopItem()
	{
		Inventory_ShopItem res = (Instantiate(itemShopItemsInstances[0].gameObject) as GameObject).GetComponent<Inventory_ShopItem>();
		
		if (res.GetComponent<UIPanel>() != null) {
			Destroy(res.GetComponent<UIPanel>());
		}

		itemShopItemsInstances.Add(res);
		res.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);

		res.transform.parent = trans_ItemShopItemsInstancesParent;
		return res;
	}

	public void handleBuyButtonClicked(Inventory_ShopItem item)
	{
		// With too little gold, the window closes and the money purchase opens instead.
		if (item.itemInfo.CurBuyPrice > GlobalDataKeeper.goldCount) {
			ExitInGame();
			GameWindow.runtime.BuyMoreMoney();
            return;
		}

        SoundConstructor.runtime.SoundPlay("buy_item", false);
		
		// Gold is deducted, the purchase is logged to Flurry with the item id and level, and the
		// id is recorded as bought and saved.
		GlobalDataKeeper.goldCount-=item.itemInfo.CurBuyPrice;

		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("item_id", item.itemInfo.id.ToString());
			eventParams.Add("level", RuntimeGDK.runtime.levelToPlay.num.ToString());
			
			GameApi.FlurryLogEventWithParams("buy_item", eventParams);
		}

        ItemsKeeper.runtime.buyedItems.Add(item.itemInfo.id);
        ItemsKeeper.runtime.saveChangeableItems();

        // Potions stay listed and can be bought again. Any other type is returned to the pool, and
        // the grid is laid out again.
        if (item.itemInfo.type != ItemType.Potion) {
            returnToPool(item.transform, trans_ItemShopItemsInstancesParent);
            itemShop_grid.Reposition();
            itemShop_grid.transform.parent.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
        }
	}

	public void btnItemCategoryClicked(Inventory_ItemCategory btn)
	{
		foreach (var inventory_itemCategory in btnsCategory) {
			inventory_itemCategory.isSelected = false;
		}
		btn.isSelected = true;
		StartCoroutine(showShopItems(btn.category));
	}

	public void returnToPool(Transform obj, Transform pool)
	{
		obj.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = false);
		obj.parent = pool;
		obj.localPosition = Vector3.zero;
	}

	IEnumerator showShopItems(WindowInventory.ItemsCategories category)
	{
		if (shop_PanelLoading != null) {
			shop_PanelLoading.SetActive(true);
		}

        // returnToPool reparents each view, so child 0 is always the next one left in the grid.
        while (itemShop_grid.transform.childCount > 0) {
			returnToPool(itemShop_grid.transform.GetChild(0), trans_ItemShopItemsInstancesParent);
		}

		itemShop_grid.transform.parent.parent.GetComponent<UIPanel>().Refresh();
        
        UIPanel itemsPanel = itemShop_grid.transform.parent.GetComponent<UIPanel>();
        if (itemsPanel.GetComponent<TweenAlpha>() != null) { itemsPanel.GetComponent<TweenAlpha>().Reset(); itemsPanel.GetComponent<TweenAlpha>().enabled = false; } 
        itemsPanel.alpha = 0;
        
		List<ItemType> itemsTypesToShow = new List<ItemType>();
		itemsTypesToShow.Add(ItemType.Potion);
        
        List<Item> itemses = new List<Item>();
        // Candidates are potions plus unbought items whose level range contains the level to play.
        // Only potion types are then kept, ordered by highest minimum level first. For level 5, an
        // item with range 3–8 stays and one with range 6–9 is dropped.
        itemses.AddRange(ItemsKeeper.runtime.items.Where(a=> a.type == ItemType.Potion || !ItemsKeeper.runtime.buyedItems.Contains(a.id)).ToList());
        itemses.RemoveAll(a=> Mathf.Clamp(RuntimeGDK.runtime.levelToPlay.num, a.minLvl, a.maxLvl) != RuntimeGDK.runtime.levelToPlay.num);
        itemses.RemoveAll(a=> !itemsTypesToShow.Contains(a.type));

        List<Item> items = itemses.OrderByDescending(a=> a.minLvl).ToList();

        // Each category keeps only its potion kinds: moving speed, freeze or damage, or life or
        // invulnerability. Any other category keeps all of them.
        if (category == WindowInventory.ItemsCategories.Artefact) {
			items.RemoveAll(a => a.potionParams.type != PotionModifyers.PotionType.MovingSpeed);
        }
        else if (category == WindowInventory.ItemsCategories.Attack) {
			items.RemoveAll(a => a.potionParams.type != PotionModifyers.PotionType.Freeze 
			                     && a.potionParams.type != PotionModifyers.PotionType.Damage);
        }
        else if (category == WindowInventory.ItemsCategories.Defense) {
			items.RemoveAll(a => a.potionParams.type != PotionModifyers.PotionType.Life 
			                     && a.potionParams.type != PotionModifyers.PotionType.Invulnerable);
        }

        
        for (int i = 0; i < items.Count; i++) 
		{
			Item curItem = items[i];
			
			Inventory_ShopItem shopItem = getFreeShopItem();
			shopItem.itemInfo = curItem;
			shopItem.transform.parent = itemShop_grid.transform;
			shopItem.transform.localScale = Vector3.one;
			shopItem.transform.localPosition = Vector3.zero;
			// Zero-padded names such as 007 follow the listing order.
			shopItem.gameObject.name = i.ToString("D3");
			
			itemShop_grid.Reposition();
			if (i == 0) {
				itemShop_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
			}
			// One view is added per frame. The panel stays at alpha 0 until the loop ends, and
			// then it is shown and input is enabled again.
			yield return true;
		}

		itemShop_grid.Reposition();
		itemShop_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

		if (shop_PanelLoading != null) {
			shop_PanelLoading.SetActive(false);
		}

		itemsPanel.alpha = 1;
		Common.ToggleInput(true);
	}

	void OnDestroy()
	{
		runtime = null;
	}
}
