using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// The item catalogue, the items the player owns (buyedItems, one id per copy, potions included)
/// and the items each hero wears. Kept across scenes; owned and worn items are saved in
/// PlayerPrefs.
/// </summary>
public class ItemsKeeper : MonoBehaviour
{
	public static ItemsKeeper runtime;

	public List<Item> items;

	/// <summary>
	/// Part of the buy price paid back on a sale.
	/// </summary>
	public float SellPercent = 0.5f;

	/// <summary>
	/// Items given once, on the first start.
	/// </summary>
	public List<int> defaultItems;

	[HideInInspector]
	public List<int> buyedItems = new List<int>();
	public Dictionary<HeroName, List<int>> equippedItems = new Dictionary<HeroName, List<int>>();

	/// <summary>
	/// The sum of each hero's worn items, made by ApplyItems.
	/// </summary>
	public Dictionary<HeroName, ItemModifyers> heroModifyers = new Dictionary<HeroName, ItemModifyers>();

	void Awake()
	{
		if (runtime != null && runtime != this)
		{
			Destroy(gameObject);
			return;
		}
		runtime = this;
		DontDestroyOnLoad(gameObject);
		loadChangeableItems();
		ApplyItems();
	}

	public Item GetItemByID(int id)
	{
		return items.FirstOrDefault(a => a.id == id);
	}

	void loadChangeableItems()
	{
		buyedItems = PlayerPrefsX.GetIntArray("buyedItems").ToList();
		equippedItems.Clear();
		foreach (HeroName hero in Enum.GetValues(typeof(HeroName)))
		{
			int[] ids = PlayerPrefsX.GetIntArray("equippedItems_" + hero);
			if (ids.Length > 0)
				equippedItems[hero] = ids.ToList();
		}
		if (PlayerPrefs.GetInt("default_items_was_added", 0) == 0)
		{
			buyedItems.AddRange(defaultItems);
			PlayerPrefs.SetInt("default_items_was_added", 1);
			saveChangeableItems();
		}
	}

	public void saveChangeableItems()
	{
		PlayerPrefsX.SetIntArray("buyedItems", buyedItems.ToArray());
		foreach (HeroName hero in Enum.GetValues(typeof(HeroName)))
		{
			List<int> ids;
			PlayerPrefsX.SetIntArray("equippedItems_" + hero, equippedItems.TryGetValue(hero, out ids) ? ids.ToArray() : new int[0]);
		}
	}

	public void clearLists()
	{
		buyedItems.Clear();
		equippedItems.Clear();
		heroModifyers.Clear();
		saveChangeableItems();
	}

	/// <summary>
	/// Adds up the modifiers of every item each hero wears.
	/// </summary>
	public void ApplyItems()
	{
		heroModifyers.Clear();
		foreach (KeyValuePair<HeroName, List<int>> worn in equippedItems)
		{
			ItemModifyers sum = new ItemModifyers();
			foreach (int id in worn.Value)
			{
				Item item = GetItemByID(id);
				if (item == null)
					continue;
				foreach (FieldInfo f in typeof(ItemModifyers).GetFields())
				{
					if (f.FieldType == typeof(int))
						f.SetValue(sum, (int)f.GetValue(sum) + (int)f.GetValue(item.itemParams));
					else if (f.FieldType == typeof(float))
						f.SetValue(sum, (float)f.GetValue(sum) + (float)f.GetValue(item.itemParams));
				}
				sum.damageInc.AddRange(item.itemParams.damageInc);
			}
			heroModifyers[worn.Key] = sum;
		}
	}
}
