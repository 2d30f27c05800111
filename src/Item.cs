/*
 * A shop item's data (type, hero flags, level range, prices, buff and potion parameters) with two
 * derived prices, the buy price taken from price and the sell price taken from the buy price and
 * the shop's sell fraction.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Linq;


[System.Serializable]
public class Item
{

    public enum ShopItemColors { Gray, Green, Blue, Orange }

    public string name;
    public ItemType type;

    public ShopItemColors colorInShop;

    public int id;
    [EnumFlags]
    public HeroName heroes;
    public int minLvl;
    public int maxLvl;
    public int price;
    public int sellPrice;

    /// <summary>
    /// Multiplies the buy price by ItemsKeeper's sell fraction, plus the bought upgrade's share,
    /// and rounds up; for example a price of 15 at 0.5 gives 7.5, returned as 8.
    /// </summary>
    public int CurSellPrice
    {
        get
        {
            int basePrice = CurBuyPrice;
            float percent = ItemsKeeper.runtime.SellPercent;
            if (GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusGoldPercentOnSell))
            {
                // The upgrade value is a whole percent, so 10 adds 0.1 to the sell fraction.
                percent += RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusGoldPercentOnSell) / 100f;
            }
            return (int)Math.Ceiling(basePrice * percent);
        }
    }

    public int CurBuyPrice
    {
        get
        {
            int basePrice = price;
            // The multiplier is fixed at 1, so the buy price follows price.
            float percent = 1f;

            return (int)(basePrice * percent);
        }
    }

    public BuffType buffType;
    public ItemModifyers itemParams;
    public PotionModifyers potionParams;

    public bool isShowDescription = true;

}
