using UnityEngine;
using System.Linq;

/// <summary>
/// Represents button reponsible for showing equipment OR inventory OR shop OR ... ugrade types menus.
/// </summary>
public class Inventory_BtnInfoType : MonoBehaviour
{
	/// <summary>
	/// Button's associated info type.
	/// </summary>
	public WindowInventory.ShowingInfoType type;
	/// <summary>
	/// The animation tween component which fits top button at it's position.
	/// </summary>
	public TweenPosition selectionTween;
	/// <summary>
	/// The sprite representing button rounder appearence.
	/// </summary>
	public UISprite sprite_bgPlate;
	/// <summary>
	/// The sprite shown while the button is selected.
	/// </summary>
	public UISprite sprite_selection;
	[HideInInspector]
	public GameObject NewMarker;
	
	private Vector3 pos_selected, pos_unselected;
	public UILabel lbl_name;
	private Color deselectedLabelNameColor;
	
	/// <summary>
	/// The Heroes button presses itself once, on its first LateUpdate, so that tab opens by
	/// default.
	/// </summary>
	private bool defaultclick = false;
	
	private void Awake()
	{
		deselectedLabelNameColor = lbl_name.color;
	}
	
	// Use this for initialization
	private void Start()
	{
		pos_unselected = transform.localPosition;
		// The selected button slides 35 units to the right of its resting position.
		pos_selected = pos_unselected + new Vector3(35f, 0f, 0f);
	}
	
	/// <summary>
	/// With isActivate set, the marker shows unless levelNum equals the level stored for this tab.
	/// Other tab types compare against 0.
	/// </summary>
	public void NewMarkerActivate(int levelNum, bool isActivate)
	{
		if (isActivate == false)
		{
			NewMarker.SetActive(false);
			return;
		}
		
		var lvlNumber = 0;
		if (type == WindowInventory.ShowingInfoType.Shop)
		{
			lvlNumber = RuntimeGDK.runtime.ShopLevelNewMarker;
		}
		if (type == WindowInventory.ShowingInfoType.PotionsShop)
		{
			lvlNumber = RuntimeGDK.runtime.PotionLevelNewMarker;
		}
		
		NewMarker.SetActive(!(levelNum == lvlNumber));
	}
	private void LateUpdate()
	{
		if (defaultclick)
		{
			return;
		}
		if (type == WindowInventory.ShowingInfoType.Heroes)
		{
			OnClick();
			defaultclick = true;
		}
	}
	
	private void OnClick()
	{
		SoundConstructor.runtime.SoundPlay("ZakladkaShop", false);
		WindowInventory.runtime.btnInfoTypeClicked(this);
	}
	public void handleSelect()
	{
		sprite_bgPlate.spriteName = "plane_section_click_1";
		sprite_bgPlate.MakePixelPerfect();
		
		
		selectionTween.from = pos_unselected;
		selectionTween.to = pos_selected;
		// Selecting clears the callback, so an unfinished deselect will not reset the background
		// sprite afterwards.
		selectionTween.callWhenFinished = string.Empty;
		selectionTween.eventReceiver = null;
		selectionTween.Reset();
		selectionTween.enabled = true;
		sprite_selection.gameObject.SetActive(true);
		lbl_name.color = Color.white;
	}
	public void handleDeselect()
	{
		selectionTween.from = pos_selected;
		selectionTween.to = pos_unselected;
		selectionTween.callWhenFinished = "deselectFinished";
		selectionTween.eventReceiver = gameObject;
		selectionTween.Reset();
		selectionTween.enabled = true;
		sprite_selection.gameObject.SetActive(false);
		lbl_name.color = deselectedLabelNameColor;
		//скрываем метки нового при выборе всяких разных штук
		NewMarker.SetActive(false);
		// Recording the current level here keeps the new marker hidden until the level number
		// changes.
		if (type == WindowInventory.ShowingInfoType.Shop)
		{
			RuntimeGDK.runtime.ShopLevelNewMarker = RuntimeGDK.runtime.levelToPlay.num;
		}
		if (type == WindowInventory.ShowingInfoType.PotionsShop)
		{
			RuntimeGDK.runtime.PotionLevelNewMarker = RuntimeGDK.runtime.levelToPlay.num;
		}
	}
	private void deselectFinished()
	{
		sprite_bgPlate.spriteName = "plane_section_1";
		sprite_bgPlate.MakePixelPerfect();
	}
}
