/*
 * Fills a shop card from itemInfo each time it is set. It shows the price, the localized name and
 * description, a stat line chosen by item and potion type, a hero or duration label, a name plate
 * colour and a new marker. The stat text collects in the hp and atacka fields, which are cleared
 * on every refresh and then joined into lbl_HP. A buy click goes to WindowPotions when one exists,
 * otherwise to WindowInventory. The card can never be dragged, so only the base class's click path
 * applies.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Represents item template in shop mode during selecting status (Among those items on bottom UI).
/// </summary>
public class Inventory_ShopItem : Inventory_BaseItem
{
	#region Serialized properties
	public UILabel lbl_price;
	public UILabel lbl_name;
	public UILabel lbl_description;
	public UILabel lbl_hero;
	public UILabel lbl_HP;
	public UISprite icon_hp;
	public UISprite icon_Hero;
	public UISprite sprite_bg;
	public UISprite sprite_bg_name;
	public GameObject btnBuy;
	public GameObject MarkerNew;
	#endregion
	
	protected override void handleItemInfoChanged()
	{
		// An empty slot keeps the previous texts; the base setter has already hidden the icon.
		if (itemInfo == null)
		{
			return;
		}
		
		// Cleared first because the branches below append with +=.
		hp = string.Empty;
		atacka = string.Empty;
		hero_name = string.Empty;
		description = string.Empty;
		
		lbl_price.text = itemInfo.CurBuyPrice.ToString();
		lbl_name.getLocalize(true).key = "item_name_" + itemInfo.id;
		lbl_name.getLocalize(true).Localize();
		icon.spriteName = "Item_" + itemInfo.id;
		icon.MakePixelPerfect();
		
		// The description key pads the id to two digits while the name key does not: id 7 gives
		// item_name_7 and item_desc_07.
		description = Localization.Localize("item_desc_" + itemInfo.id.ToString("D2"));
		
		icon_Hero.spriteName = "ico_hero_body_1";
		
		if (itemInfo.type == ItemType.Attack)
		{
			// F0 rounds to a whole number, e.g. 12.6 gives 13.
			atacka += itemInfo.itemParams.bonusDmg_abs.ToString("F0");
			icon_hp.spriteName = "ico_hero_attack_1";
		}
		else if (itemInfo.type == ItemType.Defense)
		{
			hp += itemInfo.itemParams.bonusHP_abs.ToString("F0");
			icon_hp.spriteName = "ico_hero_health_1";
		}
		else if (itemInfo.type == ItemType.Orb)
		{
			atacka += Localization.Localize("artefact"); //"Артефакт";
			icon_hp.spriteName = "ico_loot_artifact_1";
		}
		else if (itemInfo.type == ItemType.Potion)
		{
			if (itemInfo.potionParams.type == PotionModifyers.PotionType.Damage)
			{
				icon_hp.spriteName = "ico_hero_attack_range_1";
				icon_Hero.spriteName = "ico_potion_validity_1";
				
				hp += "+" + itemInfo.potionParams.power.ToString();
			}
			else if (itemInfo.potionParams.type == PotionModifyers.PotionType.Invulnerable)
			{
				icon_hp.spriteName = "ico_hero_defense_1";
				icon_Hero.spriteName = "ico_potion_validity_1";
				hp += Localization.Localize("immunity");//"иммунитет"
			}
			else if (itemInfo.potionParams.type == PotionModifyers.PotionType.AtkSpeed)
			{
				icon_hp.spriteName = "ico_hero_attack_speed_1";
				icon_Hero.spriteName = "ico_potion_validity_1";
				// GiveMeNumbers maps the potion size to a fixed percentage.
				hp += GiveMeNumbers(itemInfo);
			}
			else if (itemInfo.potionParams.type == PotionModifyers.PotionType.MovingSpeed)
			{
				icon_hp.spriteName = "ico_hero_speed_1";
				icon_Hero.spriteName = "ico_potion_validity_1";
				hp += GiveMeNumbers(itemInfo);
			}
			else if (itemInfo.potionParams.type == PotionModifyers.PotionType.Life)
			{
				icon_hp.spriteName = "ico_hero_health_1";
				icon_Hero.spriteName = "ico_potion_validity_1";
				hp += itemInfo.potionParams.power.ToString();
			}
		}
		int lvlNumber = 0;
		// Ids up to 50 and from 71 upward use the shop marker level and show the hero label. Ids
		// 51 to 70 use the potion marker level and show the potion duration.
		if (itemInfo.id <= 50 || itemInfo.id >= 71)
		{
			lvlNumber = RuntimeGDK.runtime.ShopLevelNewMarker;
		}
		else
		{
			lvlNumber = RuntimeGDK.runtime.PotionLevelNewMarker;
		}
		// Shown when the item unlocks at the level being played and that level is not the one
		// stored as seen for its kind: minLvl 5, level 5 and stored 4 show it, while stored 5
		// hides it.
		if (MarkerNew != null)
			MarkerNew.SetActive((itemInfo.minLvl == RuntimeGDK.runtime.levelToPlay.num)
			                    && !(RuntimeGDK.runtime.levelToPlay.num == lvlNumber));
		
		if (itemInfo.id <= 50 || itemInfo.id >= 71)
		{
			if (itemInfo.heroes == HeroName.All)
				hero_name += Localization.Localize("hero_name_none"); //"для всех"
			else if (itemInfo.heroes == HeroName.None)
				hero_name = Localization.Localize("hero_name_all"); //"для никого"
			else hero_name = Localization.Localize(itemInfo.heroes.ToString());
			lbl_hero.text = hero_name;
		}
		else 
		{
			// For these ids the label holds the potion duration, e.g. 0 gives the localized text
			// for instantly.
			lbl_hero.text = GiveMeDuration(itemInfo.potionParams.duration);
		}
		
		// The text is set even when the label is hidden.
		lbl_description.gameObject.SetActive(itemInfo.isShowDescription);
		lbl_description.text = description;
		lbl_HP.text = atacka + hp;
		// A colour that matches none of these keeps the sprite name already set.
		if (itemInfo.colorInShop == Item.ShopItemColors.Gray)
		{
			sprite_bg_name.spriteName = "plane_under_name";
		}
		if (itemInfo.colorInShop == Item.ShopItemColors.Green)
		{
			sprite_bg_name.spriteName = "plane_under_name_сlick_3";
		}
		if (itemInfo.colorInShop == Item.ShopItemColors.Blue)
		{
			sprite_bg_name.spriteName = "plane_under_name_сlick_4";
		}
		if (itemInfo.colorInShop == Item.ShopItemColors.Orange)
		{
			sprite_bg_name.spriteName = "plane_under_name_сlick_2";
		}
		sprite_bg_name.MarkAsChanged();
	}
	
	private void btnBuyClicked()
	{
		if (WindowPotions.runtime != null)
		{
			WindowPotions.runtime.handleBuyButtonClicked(this);
		}
		else 
		{
			WindowInventory.runtime.handleBuyButtonClicked(this);
		}
	}
	
	Vector3 oldBuyPosition = new Vector3(116f, -0.1f, 0f);
	Vector3 newBuyPosition = new Vector3(116f, -35f, 0f);
	
	Vector3 oldInfoPosition = new Vector3(-84f, -40f, -8f);
	Vector3 newInfoPosition = new Vector3(-84f, 35f, -8f);
	Vector3 newInfoPositionOneLine = new Vector3(-84f, 25f, -8f);
	
	Vector3 oldScaleTxt = new Vector3(22f, 22f, -8f);
	Vector3 newScaleTxt = new Vector3(18f, 18f, -8f);
	
	string output = string.Empty;
	/// <summary>
	/// Returns a fixed percentage by type and size, with Normal ranking above Medium here: for
	/// attack speed, Small gives 20, Medium 30, Normal 50 and Big 70. Other types or sizes give an
	/// empty string.
	/// </summary>
	private string GiveMeNumbers(Item itemIn)
	{
		if (itemIn.type == ItemType.Potion)
		{
			//attack speed
			if (itemIn.potionParams.type == PotionModifyers.PotionType.AtkSpeed)
			{
				if (itemIn.potionParams.size == PotionModifyers.PotionSize.Small)
				{
					return "+20%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Normal)
				{
					return "+50%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Medium)
				{
					return "+30%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Big)
				{
					return "+70%";
				}
				return string.Empty;
			}
			//moving speed
			if (itemIn.potionParams.type == PotionModifyers.PotionType.MovingSpeed)
			{
				if (itemIn.potionParams.size == PotionModifyers.PotionSize.Small)
				{
					return "+25%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Normal)
				{
					return "+70%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Medium)
				{
					return "+50%";
				}
				else if (itemIn.potionParams.size == PotionModifyers.PotionSize.Big)
				{
					return "+100%";
				}
				return string.Empty;
			}
			return string.Empty;
		}
		return string.Empty;
	}
	string GiveMeDuration(float time)
	{
		// Exactly zero reads as instant; otherwise 5.5 gives "5.5 " followed by the localized word
		// for seconds. The result is also kept in output.
		if (time == 0)
		{
			output = Localization.Localize("instantly");
		}
		else
		{
			output = time.ToString() + " " + Localization.Localize("seconds");
		}
		return output;
	}
	protected override bool isDragAvailable()
	{
		return false;
	}
	/// <summary>
	/// The base calls drop only for the slot held in currentItem, which a shop card never claims
	/// because isDragAvailable is false.
	/// </summary>
	protected override void drop(Vector2 touchPos)
	{
		Debug.Log("dfssssssssssssssssssssssssssssssssssssssssssssssssssssssssssss");
	}
	
	
	#region Private and protected members
	private string description, hp, atacka, hero_name;
	#endregion
}
