/*
 * Hero shop window whose rows are set in the inspector as HeroShopInfo entries. handleHeroes fills
 * each row. The buy button shows only for heroes in the given list. Attack and health come from
 * GlobalDataKeeper.heroes, keyed by hero name. Name and description are localized, and the price
 * comes from the levels info keeper. Each buy handler first runs Exit, which selects the
 * inventory's first hero button and closes the shop. It then buys a fixed hero and plays the buy
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WindowHeroShop : MonoBehaviour
{
	public static WindowHeroShop runtime = null;
	[Serializable]
	private class HeroShopInfo
	{
		public HeroName heroName;
        public GameObject buyButton;
        public UILabel lbl_heroName;
        public UILabel lbl_price;
        public UILabel lbl_attack;
        public UILabel lbl_health;
        public UILabel lbl_description;
    }
   
    /// <summary>
    /// Private, but serialized through SerializeField so the rows can be filled in the inspector.
    /// </summary>
    [SerializeField] private List<HeroShopInfo> info;

    void Awake()
    {
        runtime = this;
    }
   void  OnClick()
    {
        GameMenuController.runtime.CloseWindow();
	}

    public void handleHeroes(List<HeroName> heroesAvailableToBuy)
	{
		foreach (HeroShopInfo i in info)
		{
			i.buyButton.SetActive(heroesAvailableToBuy.Contains(i.heroName));
			// Every row's hero needs an entry under its enum name in GlobalDataKeeper.heroes, or
			// the lookup throws.
			i.lbl_attack.text = GlobalDataKeeper.heroes[i.heroName.ToString()].baseDamage.ToString();
			i.lbl_health.text = GlobalDataKeeper.heroes[i.heroName.ToString()].health.ToString();
            // Barbarian, Knight and Mage get description keys hero_desc_3, hero_desc_2 and
            // hero_desc_4. Any other hero keeps the keys its labels already hold before Localize
            // runs.
            if(i.heroName==HeroName.Barbarian)
             {
             i.lbl_heroName.getLocalize(true).key = i.heroName.ToString();
             i.lbl_description.getLocalize(true).key = "hero_desc_3";
            }
            else if(i.heroName==HeroName.Knight)
            {
            i.lbl_heroName.getLocalize(true).key = i.heroName.ToString();
            i.lbl_description.getLocalize(true).key = "hero_desc_2";
            }
            else if(i.heroName==HeroName.Mage)
            {
                i.lbl_heroName.getLocalize(true).key = i.heroName.ToString();
                i.lbl_description.getLocalize(true).key = "hero_desc_4";
            }
           i.lbl_heroName.getLocalize(true).Localize();
            
            i.lbl_description.getLocalize(true).Localize();
           
            i.lbl_price.text = Common.getLevelsInfoKeeper().getHeroPrice(i.heroName).ToString();
		}
	}
   
    void buyButton1Clicked()
    {
        Exit();
        WindowInventory.runtime.buyHero(HeroName.Knight);
        SoundConstructor.runtime.SoundPlay("buy_item", false);
    }

    void buyButton2Clicked()
    {
        Exit();
        WindowInventory.runtime.buyHero(HeroName.Barbarian);
        SoundConstructor.runtime.SoundPlay("buy_item", false);
    }
    void buyButton3Clicked()
    {
        Exit();
        WindowInventory.runtime.buyHero(HeroName.Mage);
        SoundConstructor.runtime.SoundPlay("buy_item", false);
    }

   private void  Exit()
    {
        WindowInventory.runtime.btnHeroClicked(WindowInventory.runtime.heroButtons[0]);
        GameMenuController.runtime.CloseWindow();
	}
    void OnDestroy()
    {
        runtime = null;
    }
}
