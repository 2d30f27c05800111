using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class LevelRewards
{
    public int gold;
    public List<ItemLevelReward> itemsRewards;

    public LevelRewards()
    {
        gold = 0;
        itemsRewards = new List<ItemLevelReward>();
    }
    public LevelRewards(LevelRewards copyFrom):this()
    {
        // Null or self input keeps the defaults: gold 0 and an empty list.
        if (copyFrom != null && copyFrom != this)
        {
            gold = copyFrom.gold;
            foreach (var reward in copyFrom.itemsRewards)
            {
                itemsRewards.Add(new ItemLevelReward(reward));
            }
        }
    }

    /// <summary>
    /// Builds a pool with each itemId repeated chance times and picks one uniformly, e.g. chances 3
    /// and 1 give odds of 75% and 25%. Returns -1 when there are no rewards or none can be picked.
    /// </summary>
    public int getRewardItemId()
    {

        int itemId = -1;
        if (itemsRewards != null && itemsRewards.Count > 0)
        {
            List<int> list = new List<int>();
            foreach (ItemLevelReward reward in itemsRewards)
            {
                // Entries with chance 0 or below add nothing and can never be picked.
                for (int i = 0; i < reward.chance; i++)
                {
                    list.Add(reward.itemId);
                }
            }

            if (list.Count > 0)
            {
                itemId = list.randomElement();
            }
        }

        return itemId;
    }
}

[Serializable]
public class ItemLevelReward
{
    public int itemId;
    public int chance;

    public ItemLevelReward()
    {
        // -1 marks no item, matching what getRewardItemId returns when there are no rewards.
        itemId = -1;
        chance = 0;
    }

    public ItemLevelReward(ItemLevelReward copyFrom):this()
    {
        if (copyFrom != null && copyFrom != this)
        {
            itemId = copyFrom.itemId;
            chance = copyFrom.chance;
        }
    }
}
