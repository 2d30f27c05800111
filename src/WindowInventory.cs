/*
 * Runs the inventory screen's four tabs (heroes, item shop, potion shop, upgrades). It swaps each
 * tab's GameObjects, fills pooled item cells from ItemsKeeper data, and shows details of the
 * selected item, hero or upgrade. Buy, sell and upgrade actions change GlobalDataKeeper.goldCount,
 * and equipping moves ids between the bag and heroes. Fields hold one selection per kind, and each
 * click handler clears the old pick before it selects the new one and redraws the panels that
 * depend on it. Popups are awaited by coroutines that poll flags set by the popup's button
 * callbacks, and a step counter drives a scripted tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowInventory : MonoBehaviour
{
	#region Tutor variables
	public TutorGUIWindow tutorial;
	/// <summary>
	/// Counts tutorial windows closed so far. OnTutorClose increments it before it picks the next
	/// hint, and Start shows a first hint only while it is 0.
	/// </summary>
	private int tutorialStep;
	#endregion
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other scripts reach the open screen through this
	/// static field.
	/// </summary>
	public static WindowInventory runtime;
	
	/// <summary>
	/// Awake fills gosByInfoType in this same order, and handleShowingGOs indexes that list by
	/// (int)type. So Heroes (0) maps to gos_Heroes and Upgrades (3) maps to gos_Upgrades.
	/// </summary>
	public enum ShowingInfoType
	{
		Heroes,
		Shop,
		PotionsShop,
		Upgrades
	}
	
	/// <summary>
	/// In the item shop, All adds every non-potion type. In the potion shop the same values pick
	/// potion kinds: Artefact gives moving speed, Attack gives invisibility and damage, Defense
	/// gives life and invulnerability.
	/// </summary>
	public enum ItemsCategories
	{
		Attack,
		Defense,
		Artefact,
		All
	}
	
	public GameObject inventory_item_description;
	
	/// <summary>
	/// Awake copies saved states and heroes into indices 0 to 3, so the list needs at least four
	/// buttons.
	/// </summary>
	public List<Inventory_HeroButton> heroButtons;
	
	public List<GameObject> gos_Heroes;
	public List<GameObject> gos_Shop;
	public List<GameObject> gos_PotionsShop;
	public List<GameObject> gos_Upgrades;
	
	public UIGrid inventory_grid;
	public Transform trans_InventoryItemsInstancesParent;
	
	public UIGrid itemShop_grid;
	public Transform trans_ItemShopItemsInstancesParent;
	
	/// <summary>
	/// One display cell per item type. showEquippedItems gives each cell the hero's equipped item
	/// whose type matches the cell's type.
	/// </summary>
	public List<Inventory_EquippedItem> equippedItems;
	
	public UILabel lbl_ItemInfo_name;
	public UILabel lbl_ItemInfo_lbl1;
	public UILabel lbl_ItemInfo_lbl2;
	public UILabel lbl_ItemInfo_lbl3;
	
	public GameObject go_ItemInfo_BtnEquip;
	public GameObject go_ItemInfo_BtnSell;
	public GameObject go_ItemInfo_BtnUnequip;
	
	public UILabel lbl_heroName;
	public UILabel lbl_heroAttack;
	public UILabel lbl_heroHealth;
    public UISprite icon_throw;
    public UISprite icon_hero;
	public List<GameObject> heroesModelsByButtonsInd;
	
	public List<Inventory_UpgradeCategory> upgradeCategoriesButtons;
	
	public UILabel lbl_Upgrade_Name;
	public UILabel lbl_Upgrade_Description;
	public UILabel lbl_Upgrade_DescriptionUp;
    public UILabel lbl_Upgrade_DescriptionIndex;
    public UILabel lbl_Upgrade_DescriptionUpIndex;
	public UILabel lbl_Upgrade_Price;
	public GameObject upgrade_BuyButton;
	public UILabel lbl_Upgrade_Unavailable;

    /// <summary>
    /// Positions for the description label. The old one is used for non-potion items,
    /// newPosDescription for potions, and the one-line variant for potion texts of 30 characters or
    /// fewer.
    /// </summary>
    private Vector3 oldPosDescription = new Vector3(3.4f, -14.5f, -1f);
    private Vector3 newPosDescription = new Vector3(-5f, 17.5f, -1f);
    private Vector3 newPosDescriptionOneLine = new Vector3(3.4f, 17.5f, -1f);

	#region Menu
	public Inventory_ItemCategory defaultSelectedItemCategory;
	public List<Inventory_BtnInfoType> menuCataloge;
		
	[HideInInspector]
	public List<Inventory_InventoryItem> inventoryItemsInstances;
	[HideInInspector]
	public List<Inventory_ShopItem> itemShopItemsInstances;
		
	[HideInInspector]
	public Inventory_BtnInfoType selectedInfoTypeBtn;
	[HideInInspector]
	public Inventory_BaseItem selectedItem;
	[HideInInspector]
	public Inventory_HeroButton selectedHero;
	[HideInInspector]
	public Inventory_UpgradeCategory selectedUpgradeCategory;
	[HideInInspector]
	public Inventory_UpgradeItem selectedUpgradeItem;
	[HideInInspector]
	public Inventory_ItemCategory selectedItemCategory;
		
	/// <summary>
	/// Holds the per-tab object lists, indexed by ShowingInfoType.
	/// </summary>
	private List<List<GameObject>> gosByInfoType;
		
	[HideInInspector]
	public bool isInitialTypeSelected;
	
	public GameObject shop_PanelLoading;
	public UILabel pagination_lbl;
	public UISprite pagination_arrow_left;
	public UISprite pagination_arrow_right;
		
	/// <summary>
	/// Zero-based page of the bag grid, with 12 cells per page. showBuyedItems resets or clamps it.
	/// </summary>
	private int pagination_curPage;
	/// <summary>
	/// The hero whose bag is shown. The pagination arrows pass it back so paging keeps the same
	/// filter.
	/// </summary>
	private HeroName showingBuyedItemsForHeroName;
	public HeroReanimate HeroReanimate;
	#endregion
	
	bool isTutor1Complete = false;	
	bool isTutor2Complete = false;
	
	/// <summary>
	/// The hero button that was selected before the current one. When the Heroes tab opens it is
	/// selected again, falling back to the first button.
	/// </summary>
	Inventory_HeroButton lastSelectionButton;
    private string description = string.Empty;
	
	// kostil for heroes popup close event
	bool buyHeroPopupClosed = false;
	bool buyHeroConfirmed = false;
	
	// kostil for buy slot popup close event
	bool buySlotPopupClosed = false;
	/// <summary>
	/// Set only by the slot popup's callbacks. showBuySlotPopup waits for the first flag and then
	/// reads the second.
	/// </summary>
	bool buySlotConfirmed = false;
	
	// kostil for sell confirm popup
	bool sellConfirmClosed = false;
	/// <summary>
	/// Set by confirmSell and rejectSell. BtnSellClicked waits for the first flag and then reads
	/// the second.
	/// </summary>
	bool sellConfirmed = false;

    public GameObject BuyAllLabel;
    /// <summary>
    /// Filled lazily on the first showUpgradeInfo call with each widget's original color, inactive
    /// widgets included, so the colors can be restored after graying.
    /// </summary>
    private Dictionary<UIWidget, Color> upgrade_BuyButton_WidgetsDefaultColor;            // for gray upgrade buy button on the max level state

	void Awake ()
	{	
		// Restores normal game speed whenever this screen wakes.
		Time.timeScale = 1f;
		runtime = this;
		
		// The add order must match ShowingInfoType, because handleShowingGOs indexes this list by
		// the enum value.
		gosByInfoType = new List<List<GameObject>>();
		gosByInfoType.Add(gos_Heroes);
		gosByInfoType.Add(gos_Shop);
		gosByInfoType.Add(gos_PotionsShop);
		gosByInfoType.Add(gos_Upgrades);
		
		// Passing true also collects inactive cells, so cells hidden in the scene join the pools
		// too.
		inventoryItemsInstances.AddRange(trans_InventoryItemsInstancesParent.GetComponentsInChildren<Inventory_InventoryItem>(true));
		itemShopItemsInstances.AddRange(trans_ItemShopItemsInstancesParent.GetComponentsInChildren<Inventory_ShopItem>(true));

		// Copies the saved slot states and heroes onto the buttons before any hero click reads
		// them.
		for(int i = 0; i < 4; i++)
		{
			heroButtons[i].state = RuntimeGDK.runtime.heroSlotsStates[i];
			heroButtons[i].heroName = RuntimeGDK.runtime.heroSlotsHeroes[i];
		}

		// kostil for shop anim
		gos_Shop.ForEach(a => a.SetActive(true));
		
		// create some gameObjects for shop pool to save optinization time on screen opening
		for(int i = 0; i < 100; i++)
		{
			// Each call clones the first shop cell and parks the clone in the pool, so
			// showShopItems rarely has to instantiate.
			createShopItem();
		}
		
		ShowRateWindow();

		// The shop tutorial counts as done once its PlayerPrefs flag is true.
		isTutor1Complete = PlayerPrefsX.GetBool("WindowInventoryTutor");
		int heroButtonToStayUnlocked = RuntimeGDK.runtime.WindowInventoryHeroTutor;
		int boughtHeroes = 0;
		
		// Counts the slots that already hold a bought hero.
		foreach(Inventory_HeroButton.State curHeroState in RuntimeGDK.runtime.heroSlotsStates)
		{
			if(curHeroState == Inventory_HeroButton.State.buyed)
			{
				boughtHeroes++;
			}
		}
		
		// The hero tutorial is pending only when at most one slot is bought and the stored tutor
		// index is 3. The index is then cleared to -1 so the tutorial does not trigger again. For
		// example, slots bought, locked, locked, locked with index 3 give boughtHeroes 1, so
		// isTutor2Complete becomes false.
		if(boughtHeroes <= 1 && heroButtonToStayUnlocked != -1 && heroButtonToStayUnlocked == 3) 
		{
			isTutor2Complete = false;
			RuntimeGDK.runtime.WindowInventoryHeroTutor = -1;
		}
		else
		{
			isTutor2Complete = true;
		}
		
		// The tutorial window starts hidden in every case. ShowGUITutorWindow shows it again for
		// each hint.
		tutorial.gameObject.SetActive(false);
		if(isTutor1Complete && isTutor2Complete)
		{
			// With both tutorials done, the window is destroyed and Awake returns early.
			// OnTutorClose is then never subscribed, and the HeroReanimate.Deactivate call below
			// is skipped.
			Destroy(tutorial.gameObject);
			return;
		}
		else
		{
			tutorialStep = 0;
			tutorial.OnTutorNext += OnTutorClose;
			isInitialTypeSelected = false;
		}
		
		HeroReanimate.Deactivate();
	}

	void Start()
	{
        SoundConstructor.runtime.SoundPlay("Menu_Music", true);
        // Marks menu entries that have new, unbought items for the current level.
        ShowNewItemMarkers();
        
        // Tutorial Shop
		if(!isTutor1Complete)
		{		
			if(tutorialStep == 0)
			{	
				// Moves the tutorial info panel before the first shop hint. The second block below
				// sets the same position for the hero hint.
				tutorial.Info.localPosition = new Vector3(34f, -83f, tutorial.Info.localPosition.z);
				tutorial.ShowGUITutorWindow("S1_T1",null, TutorialLabelPosition.TopCenter, new Vector2(0, 0), true);
				RuntimeGDK.runtime.tutorialType = TutorialTypes.Shop;
			}
		}
		
		// Tutorial Hero
		if(!isTutor2Complete)
		{
			if(tutorialStep == 0)
			{
				tutorial.Info.localPosition = new Vector3(34f, -83f, tutorial.Info.localPosition.z);
				// The hero hint points at the border of the second slot button.
				tutorial.ShowGUITutorWindow("S2_T1", heroButtons[1].transform.FindChild("border"), TutorialLabelPosition.TopCenter, new Vector2(-10f, 50f));
			}
		}
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Runs on tutorial.OnTutorNext. Each call advances tutorialStep, hides the window and shows
	/// the hint for the new step. The method drives the UI itself, switching tabs and clicking a
	/// category, so each hint's target exists on screen.
	/// </summary>
	private void OnTutorClose()
	{
		tutorialStep++;
		tutorial.gameObject.SetActive(false);
		
		// Window Inventory tutorial
		if(!isTutor1Complete)
		{
			if(tutorialStep == 1)
			{
				// Gives 200 gold when the balance is 100 or less, before the hint points at the
				// upgrade buy button.
				if(GlobalDataKeeper.goldCount <= 100)
				{
					GlobalDataKeeper.goldCount += 200;
				}
				
				// Opens the fourth menu entry and clicks the third upgrade category, the same
				// category btnInfoTypeClicked picks for the Upgrades tab.
				btnInfoTypeClicked(menuCataloge[3]);
                upgradeCategoriesButtons[2].SendMessage("OnClick");
				
				tutorial.Info.localPosition = new Vector3(-19f, -351f, tutorial.Info.localPosition.z);
				tutorial.ShowGUITutorWindow("S1_T2", upgrade_BuyButton.transform,TutorialLabelPosition.TopLeft, new Vector2(-35f, 60f));
			}
			else if(tutorialStep == 2)
			{
				// Hint targets are found by child names under the tab buttons' parent. If an
				// object is renamed, FindChild returns null and the chained call fails.
				tutorial.ShowGUITutorWindow("S1_T3", selectedInfoTypeBtn.transform.parent.FindChild("02_btnInfoType_Shop").FindChild("bg_plate"),TutorialLabelPosition.CenterRigth, new Vector2(-45, 15));
			}
			else if(tutorialStep == 3)
			{
				// Points at the buy button of the first cell in the shop pool.
				tutorial.ShowGUITutorWindow("S1_T4", itemShopItemsInstances[0].btnBuy.transform.FindChild("bg"), TutorialLabelPosition.CenterRigth, new Vector2(50, 30));
			}
			else if(tutorialStep == 4)
			{
				// The completion flag is already saved at this step, so leaving the screen now
				// still counts the shop tutorial as done.
				PlayerPrefsX.SetBool("WindowInventoryTutor", true);
				tutorial.ShowGUITutorWindow("S1_T5", selectedInfoTypeBtn.transform.parent.FindChild("01_btnInfoType_Heroes").FindChild("bg_plate"), TutorialLabelPosition.CenterRigth, new Vector2(-45, 15));
			}
			else if(tutorialStep == 5)
			{
				tutorial.ShowGUITutorWindow("S1_T6", inventoryItemsInstances[0].transform, TutorialLabelPosition.CenterLeft, new Vector2(-45f, 15f));
			}
			else if(tutorialStep == 6)
			{
				tutorial.ShowGUITutorWindow("S1_T7", go_ItemInfo_BtnEquip.transform.FindChild("bg"), TutorialLabelPosition.TopLeft, new Vector2(-40f, 30f));
			}
			else if(tutorialStep == 7)
			{
				tutorial.ShowGUITutorWindow("S1_T8", selectedInfoTypeBtn.transform.parent.FindChild("03_btnInfoType_Potions").FindChild("bg_plate"), TutorialLabelPosition.CenterRigth, new Vector2(-45, 15), true);
			}
			else if(tutorialStep == 8)
			{
				tutorial.ShowGUITutorWindow("S1_T9", WindowThrough.runtime.btn_Back.transform, TutorialLabelPosition.TopLeft, new Vector2(-45, 15), true);
				isTutor1Complete = PlayerPrefsX.SetBool("WindowInventoryTutor", true);
				isTutor1Complete = true;
			}
		}
		
		// On level 4, the first closed hint also marks the hero tutorial as done and clears the
		// stored index.
		if (tutorialStep == 1 && !isTutor2Complete && RuntimeGDK.runtime.levelToPlay.num == 4)
		{
			RuntimeGDK.runtime.WindowInventoryHeroTutor = -1;
			isTutor2Complete = true;
		}
	}
	
	/// <summary>
	/// Clicking the current tab again does nothing. The steps run in order: hide and show the tab
	/// objects, clear the item and hero selection, clear the category, then pick the tab's default
	/// selection.
	/// </summary>
	public void btnInfoTypeClicked(Inventory_BtnInfoType btn)
	{
		if(selectedInfoTypeBtn == btn)
		{
			return;
		}
		
		if(selectedInfoTypeBtn != null)
		{
			selectedInfoTypeBtn.handleDeselect();
		}
		
		selectedInfoTypeBtn = btn;

		if(selectedInfoTypeBtn != null)
		{
			selectedInfoTypeBtn.handleSelect();
			handleShowingGOs(selectedInfoTypeBtn.type);
			
			handleItemClicked(null);
			// Clearing the hero here stores the current hero in lastSelectionButton, and the
			// Heroes branch below restores it.
			btnHeroClicked(null);

			if(selectedItemCategory != null)
			{
				selectedItemCategory.isSelected = false;	
			}
			// The category is cleared first, so the check below always passes and the shop always
			// opens on defaultSelectedItemCategory.
			selectedItemCategory = null;
			
			if(selectedInfoTypeBtn.type == ShowingInfoType.Heroes)
			{
				btnHeroClicked(lastSelectionButton ?? heroButtons[0]);
			}
			else if(selectedInfoTypeBtn.type == ShowingInfoType.Shop || selectedInfoTypeBtn.type == ShowingInfoType.PotionsShop)
			{
				if(selectedItemCategory == null)
				{
					btnItemCategoryClicked(defaultSelectedItemCategory);
				}
			}
			else if(selectedInfoTypeBtn.type == ShowingInfoType.Upgrades)
			{
                // Always opens the third upgrade category by sending it an OnClick message.
                upgradeCategoriesButtons[2].SendMessage("OnClick");
			}

		}
	}
	
	public void btnItemCategoryClicked(Inventory_ItemCategory btn)
	{
		// While showShopItems is running it keeps the loading panel active. This guard refuses a
		// new category during that time unless no category is set yet.
		if(shop_PanelLoading.activeSelf && selectedItemCategory != null)
		{
			return;
		}
		
		if(selectedItemCategory == btn)
		{
			return;
		}
		
		if(selectedItemCategory != null)
			selectedItemCategory.isSelected = false;
		
		selectedItemCategory = btn;

		if(selectedItemCategory != null)
		{
			selectedItemCategory.isSelected = true;
			// Clears any item selection before the grid is refilled.
			handleItemClicked(null);
			StartCoroutine(showShopItems(btn.category));
		}
	}
	
	/// <summary>
	/// An object listed for the target tab and for another tab keeps its state. Objects that are
	/// already hidden are not hidden again, and target objects that are already active are not
	/// shown again. For example, a shared active header stays untouched when switching from Shop to
	/// Heroes.
	/// </summary>
	private void handleShowingGOs(ShowingInfoType typeToShow)
	{
		var gosToShow = new List<GameObject>();
		gosToShow.AddRange(gosByInfoType[(int)typeToShow]);
		

		var gosToHide = new List<GameObject>();
		gosToHide.AddRange(gos_Heroes);
		gosToHide.AddRange(gos_PotionsShop);
		gosToHide.AddRange(gos_Shop);
		gosToHide.AddRange(gos_Upgrades);
		
		var conflicts = gosToShow.Where(a => a.activeSelf && gosToHide.Contains(a)).ToList();
		
		// What remains are the active objects that the target tab does not use.
		gosToHide.RemoveAll(a => !a.activeSelf || gosToShow.Contains(a));
		gosToShow.RemoveAll(a => a.activeSelf);
		
		// Before the first animated switch, objects are set active or inactive at once.
		if(!isInitialTypeSelected)
		{
			gosToHide.ForEach(a => a.SetActive(false));
			gosToShow.ForEach(a => a.SetActive(true));		
		}
		else
		{
			foreach(var curGo in gosToHide)
			{
				var animation = curGo.GetComponent<Inventory_Animation>();
				// Objects with an enabled Inventory_Animation fade out. All other objects are
				// simply deactivated.
				if(animation != null && animation.enabled)
				{
					animation.hide();
				}
				else
				{
					curGo.SetActive(false);	
				}
			}
				
			foreach(var curGo in gosToShow)
			{
				var animation = curGo.GetComponent<Inventory_Animation>();
				if(animation != null && animation.enabled)
				{
					animation.show();
				}
				else
				{
					curGo.SetActive(true);	
				}
			}
			
			// Blocks input for 0.3 seconds while the show and hide animations play.
			StartCoroutine(Common.disableInputTimed(0.3f));
		}
	}

	/// <summary>
	/// Pass null to clear the selection. The description panel is toggled before the same-item
	/// check, so it matches the argument even on a repeat click.
	/// </summary>
	public void handleItemClicked(Inventory_BaseItem item)
	{
		inventory_item_description.SetActive(item != null && item.itemInfo != null);
		
		if(selectedItem == item)
		{
			return;
		}
		
		if(selectedItem != null)
		{
			selectedItem.setSelected(false);
		}
		
		selectedItem = item;
		
		if(selectedItem != null)
		{
			// An empty cell stays stored as selectedItem but is drawn deselected, and no info is
			// shown for it.
			if(selectedItem.itemInfo == null)
			{
				selectedItem.setSelected(false);
				return;
			}
			
			selectedItem.setSelected(true);
			
			if(item is Inventory_InventoryItem)
			{
				bool isItemEquippableOnHero = false;
				if(selectedInfoTypeBtn.type == ShowingInfoType.Heroes)
				{
					// HeroName is tested as bit flags: an item fits when item.heroes contains
					// every bit of the hero. For example, hero 0100 and heroes 0110 give 0100,
					// which equals the hero, so it fits. Potions never fit.
					isItemEquippableOnHero = selectedHero != null && (selectedHero.heroName & item.itemInfo.heroes) == selectedHero.heroName;
					isItemEquippableOnHero = isItemEquippableOnHero && !(item.itemInfo.type == ItemType.Potion);
				}
				
				// A bag item can be sold. It can be equipped only on the Heroes tab and only when
				// it fits the selected hero.
				showItemInfo(item.itemInfo, false, true, isItemEquippableOnHero);
			}
			else if(item is Inventory_ShopItem)
			{
				// A shop cell shows no sell, equip or unequip button and skips the stat
				// comparison.
				showItemInfo(item.itemInfo, true, false, false);
			}
			else if(item is Inventory_EquippedItem)
			{
				// A worn item shows sell and unequip. canEquip keeps its default, so it is
				// compared with the equipped item of its own type, which gives no difference.
				showItemInfo(item.itemInfo, true, true);
			}
		}
	}
	
	public void btnHeroClicked(Inventory_HeroButton btn)
	{
		if(selectedHero == btn)
		{
			return;
		}
		
		if(selectedHero != null)
		{
			selectedHero.setSelected(false);
		}
		
		// Remembers the previous hero so btnInfoTypeClicked can restore it.
		lastSelectionButton = selectedHero;
		selectedHero = btn;

		
		if(selectedHero != null)
		{
			HeroState state = RuntimeGDK.runtime.GetHeroState(selectedHero.heroName);
			// Shows the revive panel for a dead hero. A live hero, or one with no state, hides it.
			if (state != null && state.isDead)
			{
				HeroReanimate.Activate(state);
			}
			else
			{
				HeroReanimate.Deactivate();
			}
		}
		
		// Clears the model first. A non-null click then shows the clicked button's hero, even for
		// a locked or unlocked slot.
		Inventory_HeroVisual.runtime.showModel(HeroName.None);

		if(selectedHero != null)
		{
			Inventory_HeroVisual.runtime.showModel(btn.heroName);
			
			// Only a bought slot stays selected. It loads the bag, worn items and stats.
			if(selectedHero.state == Inventory_HeroButton.State.buyed)
			{
				selectedHero.setSelected(true);
				StartCoroutine(showBuyedItems(selectedHero.heroName));
				showEquippedItems(selectedHero.heroName);
				handleItemClicked(null);
				updateHeroStats();
			}
			else if(selectedHero.state == Inventory_HeroButton.State.locked)
			{
				// Locked and unlocked slots leave no hero selected. They open the slot popup or
				// the hero shop instead.
				selectedHero = null;
				StartCoroutine(showBuySlotPopup());
			}
			else if(selectedHero.state == Inventory_HeroButton.State.unlocked)
			{		
				selectedHero = null;
				showBuyHeroPopup();
			}
		}
	}
	
	public void showBuyHeroPopup()
	{
		// Offers the four heroes that no slot holds yet.
		var heroesToBuy = new List<HeroName>
		{ HeroName.Archer, HeroName.Barbarian, HeroName.Knight, HeroName.Mage };
		foreach(var hero in heroButtons)
		{
			heroesToBuy.Remove(hero.heroName);
		}
		
		var heroShopWindow = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowHeroShop);
		heroShopWindow.gameObject.SetActive(true);
		WindowHeroShop.runtime.handleHeroes(heroesToBuy);
	}
	
	public void buyHero(HeroName heroToBuy)
	{
		// Not enough gold opens the money shop and falls back to the first slot.
		int goldToBuy = Common.getLevelsInfoKeeper(false).getHeroPrice(heroToBuy);
		if(goldToBuy > GlobalDataKeeper.goldCount)
		{
			showNotEnoughMoneyPopup();
			
			btnHeroClicked(heroButtons[0]);
			return;
		}
		
		// Writes the hero into the first slot whose heroName is None, on the button and in
		// RuntimeGDK, and saves before the gold is taken.
		var index = heroButtons.FindIndex(a => a.heroName == HeroName.None);
		
		heroButtons[index].BuyEffect();
		heroButtons[index].heroName = heroToBuy;
		heroButtons[index].state = Inventory_HeroButton.State.buyed;
		
		RuntimeGDK.runtime.heroSlotsHeroes[index] = heroToBuy;
		RuntimeGDK.runtime.heroSlotsStates[index] = Inventory_HeroButton.State.buyed;
		RuntimeGDK.runtime.Save();
		
		GlobalDataKeeper.boughtHeroes.Add(heroToBuy);
		
		// Selecting the new slot loads its bag, worn items and stats.
		btnHeroClicked(heroButtons[index]);
		GlobalDataKeeper.goldCount -= goldToBuy;

        Dictionary<string, string> flurryParams = new Dictionary<string, string>()
        {
            {"hero", heroToBuy.ToString()},
            {"level", RuntimeGDK.runtime.levelToPlay.num.ToString()}
        };
        GameApi.FlurryLogEventWithParams("buy_hero", flurryParams);
    }
	
	/// <summary>
	/// This coroutine sets up the shared popup, then yields each frame until one of the button
	/// callbacks sets buySlotPopupClosed.
	/// </summary>
	public IEnumerator showBuySlotPopup()
	{
		buySlotPopupClosed = false;
		buySlotConfirmed = false;
		
		var openWindow = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowPopup);
		openWindow.gameObject.SetActive(true);
			
		WindowPopup.runtime.MakeButtonGreenViolet();
		
		WindowPopup.runtime.lbl_leftButton.getLocalize().key = "Buy";
		WindowPopup.runtime.lbl_leftButton.getLocalize().Localize();
		WindowPopup.runtime.lbl_rightButton.getLocalize().key = "No";
		WindowPopup.runtime.lbl_rightButton.getLocalize().Localize();

		// The price is indexed by the number of bought slots and is 0 beyond the end of
		// slotsPrices. For example, two bought slots with prices [a, b, c] give c.
		int buyedSlotsCount = heroButtons.Count(a => a.state == Inventory_HeroButton.State.buyed);

		int curPrice = 0;
		if(Common.getLevelsInfoKeeper(false).slotsPrices.Count > buyedSlotsCount)
		{
			curPrice = Common.getLevelsInfoKeeper(false).slotsPrices[buyedSlotsCount];
		}

        string curStr = Localization.instance.Get("Buy slot for # stars?");
        // The localized text must contain # where the price goes.
        var curText = curStr.Replace("#", curPrice.ToString());
		WindowPopup.runtime.lbl_text.text = curText;
		
		WindowPopup.runtime.event_leftButtonClicked = () =>
		{
			buySlotPopupClosed = true; 
			buySlotConfirmed = true;
		};
		
		WindowPopup.runtime.event_rightButtonClicked = () => 
		{
			buySlotPopupClosed = true;
			buySlotConfirmed = false;
		};
		
		while(!buySlotPopupClosed)
		{
			yield return true;
		}
		
		MenuController.runtime.CloseWindow(WindowPopup.runtime.transform);
		
		if(buySlotConfirmed)
		{
			buySlot();
		}
		else
		{
			// Cancelling selects the first slot again.
			btnHeroClicked(heroButtons[0]);
		}
	}
	
	/// <summary>
	/// Charges the same price the popup showed. The first locked slot becomes unlocked, not bought,
	/// so a hero still has to be bought for it.
	/// </summary>
	private void buySlot()
	{
		int buyedSlotsCount = heroButtons.Count(a => a.state == Inventory_HeroButton.State.buyed);

		int goldToBuy = 0;
		if(Common.getLevelsInfoKeeper(false).slotsPrices.Count > buyedSlotsCount)
		{
			goldToBuy = Common.getLevelsInfoKeeper(false).slotsPrices[buyedSlotsCount];
		}

		if(goldToBuy > GlobalDataKeeper.goldCount)
		{
			showNotEnoughMoneyPopup();
			
			btnHeroClicked(heroButtons[0]);
			return;
		}
		
		var index = heroButtons.FindIndex(a => a.state == Inventory_HeroButton.State.locked);
		
		heroButtons[index].state = Inventory_HeroButton.State.unlocked;
		
		RuntimeGDK.runtime.heroSlotsStates[index] = Inventory_HeroButton.State.unlocked;
		RuntimeGDK.runtime.Save();
		
		GlobalDataKeeper.goldCount -= goldToBuy;
	}
	
	/// <summary>
	/// isEquipped and isBuyed only decide which sell, equip and unequip buttons appear. canEquip
	/// hides the equip button and turns the stat comparison on or off.
	/// </summary>
	private void showItemInfo(Item item, bool isEquipped, bool isBuyed, bool canEquip = true)
	{
        // hide \ show hero and attack icons
        if (item.type == ItemType.Potion)
        {
            icon_hero.gameObject.SetActive(false);
            icon_throw.gameObject.SetActive(false);
            lbl_ItemInfo_lbl1.transform.localPosition = newPosDescription;
            lbl_ItemInfo_lbl3.gameObject.SetActive(false);
        }
        else
        {            
            icon_hero.gameObject.SetActive(true);
            icon_throw.gameObject.SetActive(true);
            lbl_ItemInfo_lbl3.gameObject.SetActive(true);
            lbl_ItemInfo_lbl1.transform.localPosition = oldPosDescription;
        }
        // Whatever layout was applied above, the item's isShowDescription flag decides whether the
        // description is visible.
        lbl_ItemInfo_lbl1.gameObject.SetActive(item.isShowDescription);
		
		go_ItemInfo_BtnSell.SetActive(isBuyed);
        // The sell button always shows CurSellPrice, even while the button is hidden.
        int sellPrice = item.CurSellPrice;
        var priceLabel = go_ItemInfo_BtnSell.transform.FindChild("lbl_price").GetComponent<UILabel>();
        priceLabel.text = sellPrice.ToString();
		
		go_ItemInfo_BtnEquip.SetActive(isBuyed && !isEquipped && canEquip);
        go_ItemInfo_BtnUnequip.SetActive(isBuyed && isEquipped);

        lbl_ItemInfo_name.getLocalize().key = "item_name_" + item.id;
        lbl_ItemInfo_name.getLocalize().Localize();

        // D2 pads the id to two digits. For example, id 7 gives item_desc_07, while the name key
        // uses the bare id.
        description = Localization.Localize("item_desc_" + item.id.ToString("D2"));

        // A potion text of 30 characters or fewer moves to the one-line position.
        if (item.type == ItemType.Potion && description.Length <= 30)
        {
            lbl_ItemInfo_lbl1.transform.localPosition = newPosDescriptionOneLine;
        }

        lbl_ItemInfo_lbl1.text = description;
		
		// Cleared first because the branches below append to it. Orbs show a localized word
		// instead of a number.
		lbl_ItemInfo_lbl2.text = string.Empty;
		if(item.type == ItemType.Attack)
		{
			lbl_ItemInfo_lbl2.text += item.itemParams.bonusDmg_abs.ToString("F0");
            icon_throw.spriteName = "ico_hero_attack_1";

		}
		else if(item.type == ItemType.Defense)
		{
			lbl_ItemInfo_lbl2.text += item.itemParams.bonusHP_abs.ToString("F0");
            icon_throw.spriteName = "ico_hero_health_1";
		}
		else if(item.type == ItemType.Orb)
		{
			lbl_ItemInfo_lbl2.getLocalize().key = "artefact";
			lbl_ItemInfo_lbl2.getLocalize().Localize();
            icon_throw.spriteName = "ico_loot_artifact_1";
		}
		
		if(item.heroes == HeroName.All)
		{
			lbl_ItemInfo_lbl3.getLocalize().key = "hero_name_none";
		}
		else if(item.heroes == 0)
		{
			lbl_ItemInfo_lbl3.getLocalize().key = "hero_name_all";
		}
		else
		{
			lbl_ItemInfo_lbl3.getLocalize().key = item.heroes.ToString();
		}
		lbl_ItemInfo_lbl3.getLocalize().Localize();
		
		// Compares with the hero's equipped item of the same type. FirstOrDefault yields 0 when
		// there is none, so id 0 reads as nothing equipped.
		if(canEquip && ItemsKeeper.runtime.equippedItems.ContainsKey(selectedHero.heroName))
		{
			var curItemToCompare = ItemsKeeper.runtime.equippedItems[selectedHero.heroName].FirstOrDefault(a => 
			                                                                                               ItemsKeeper.runtime.GetItemByID(a).type == item.type);
			if(curItemToCompare != 0)
			{
				Item itemToCompare = ItemsKeeper.runtime.GetItemByID(curItemToCompare);
				
				float oldValue = 0;
				float newValue = 0;
				
				if(item.type == ItemType.Attack)
				{
					oldValue = itemToCompare.itemParams.bonusDmg_abs;
					newValue = item.itemParams.bonusDmg_abs;
				}
				else if(item.type == ItemType.Defense)
				{
					oldValue = itemToCompare.itemParams.bonusHP_abs;
					newValue = item.itemParams.bonusHP_abs;
				}
				
				// The cast truncates toward zero. For example, 15 against 10 gives 5 and appends "
				// ([00FF00]+5[-])" in green, while a loss gets no plus sign because the minus
				// comes from the number.
				int diff = (int)(newValue - oldValue);
				if(diff != 0)
				{
					string curColor = (diff > 0) ? "00FF00" : "FF0000";
					string curSign = (diff > 0) ? "+" : string.Empty;
					
					lbl_ItemInfo_lbl2.text += " ([" + curColor + "]" + curSign + diff + "[-])";
				}
			}
		}
	}
	
	/// <summary>
	/// This coroutine does nothing without a selected item that has itemInfo. After the popup
	/// closes it sells whatever selectedItem holds at that moment.
	/// </summary>
	public IEnumerator BtnSellClicked()
	{
		if(selectedItem != null && selectedItem.itemInfo != null)
		{		
			sellConfirmClosed = false;
			sellConfirmed = false;
			
			var openWindow = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowPopup);
			openWindow.gameObject.SetActive(true);
			
			WindowPopup.runtime.MakeButtonViolet();
			
			WindowPopup.runtime.lbl_leftButton.getLocalize().key = "Sell";
			WindowPopup.runtime.lbl_leftButton.getLocalize().Localize();
				
			WindowPopup.runtime.lbl_rightButton.getLocalize().key = "No";
			WindowPopup.runtime.lbl_rightButton.getLocalize().Localize();
			
			WindowPopup.runtime.lbl_text.getLocalize().key = "Are you sure?";
			WindowPopup.runtime.lbl_text.getLocalize().Localize();
			
			WindowPopup.runtime.event_leftButtonClicked = confirmSell;
			WindowPopup.runtime.event_rightButtonClicked = rejectSell;
			
			while(!sellConfirmClosed)
			{
				yield return true;
			}
			
			MenuController.runtime.CloseWindow(WindowPopup.runtime.transform);
			
			if(sellConfirmed)
			{
				sellItem(selectedItem);
			}
		}
	}
	
	private void confirmSell()
	{
		sellConfirmed = true;
		sellConfirmClosed = true;
	}
	
	private void rejectSell()
	{
		sellConfirmed = false;
		sellConfirmClosed = true;
	}
	
	private void sellItem(Inventory_BaseItem item)
	{
		var curItem = item.itemInfo;
		int sellPrice = curItem.CurSellPrice;
		
		// Gold is credited before the id is removed.
		GlobalDataKeeper.goldCount += sellPrice;
		
		// Only the sold copy goes: a worn item leaves the hero, a bag item leaves the bag (List.Remove
		// drops only the first match, so one of several copies is sold).
		if(item is Inventory_EquippedItem)
		{
			ItemsKeeper.runtime.equippedItems[selectedHero.heroName].Remove(curItem.id);
		}
		else
		{
			ItemsKeeper.runtime.buyedItems.Remove(curItem.id);
		}
		ItemsKeeper.runtime.saveChangeableItems();
		
		// bugfix with potions
		if(curItem.type == ItemType.Potion && ItemsKeeper.runtime.buyedItems.Contains(curItem.id))
		{
			item.itemInfo = curItem;
		}
		else
		{
			handleItemClicked(null);
			// Redraws the hero's bag on its current page. On the shop tabs it refills the shop and
			// the full bag instead.
			if(selectedInfoTypeBtn.type == ShowingInfoType.Heroes && selectedHero != null)
			{
				StartCoroutine(showBuyedItems(selectedHero.heroName, pagination_curPage));
				showEquippedItems(selectedHero.heroName);
			}
			else
			{
				StartCoroutine(showShopItems(selectedItemCategory.category));
				StartCoroutine(showBuyedItems(HeroName.All, pagination_curPage));
			}
		}

        SoundConstructor.runtime.SoundPlay("sell_item");
    }
	
	private void BtnEquipClicked()
	{
		// Applies the same fit rule as handleItemClicked, but without the potion check.
		if(selectedItem != null && 
		   selectedItem is Inventory_InventoryItem && selectedItem.itemInfo != null && 
		   selectedHero != null && (selectedHero.heroName & selectedItem.itemInfo.heroes) == selectedHero.heroName)
		{
			equipItem(selectedItem as Inventory_InventoryItem);
		}
	}
	
	/// <summary>
	/// Each hero holds one item per type. An equipped item of the same type goes back to the bag
	/// before the new id moves from the bag to the hero, and the hero's list is created on first
	/// use.
	/// </summary>
	public void equipItem(Inventory_InventoryItem item)
	{
		handleItemClicked(null);
		
		if(!ItemsKeeper.runtime.equippedItems.ContainsKey(selectedHero.heroName))
		{
			ItemsKeeper.runtime.equippedItems.Add(selectedHero.heroName, new List<int>());
		}
		
		var itemInfo = item.itemInfo;
		
		int existingItemId = -1;
		
		if(ItemsKeeper.runtime.equippedItems[selectedHero.heroName].Any(a => ItemsKeeper.runtime.GetItemByID(a).type == itemInfo.type))
		{
			existingItemId = ItemsKeeper.runtime.equippedItems[selectedHero.heroName].First(a => ItemsKeeper.runtime.GetItemByID(a).type == itemInfo.type);
			ItemsKeeper.runtime.equippedItems[selectedHero.heroName].Remove(existingItemId);
			ItemsKeeper.runtime.buyedItems.Add(existingItemId);
		}
		
		ItemsKeeper.runtime.equippedItems[selectedHero.heroName].Add(itemInfo.id);
		// List.Remove drops only the first copy, so other copies of the same item stay in the bag.
		ItemsKeeper.runtime.buyedItems.Remove(itemInfo.id);
		ItemsKeeper.runtime.saveChangeableItems();
		
		StartCoroutine(showBuyedItems(selectedHero.heroName));
		showEquippedItems(selectedHero.heroName);
		
		// showEquippedItems has already filled the cells, so the new item's cell can be selected
		// at once.
		handleItemClicked(equippedItems.FirstOrDefault(a => a.itemInfo != null && a.itemInfo.id == itemInfo.id));
		updateHeroStats();

        // Applies the changed equipment through ItemsKeeper.
        ItemsKeeper.runtime.ApplyItems();

        SoundConstructor.runtime.SoundPlay("item_drop");
    }
	
	private void BtnUnequipClicked()
	{
		if(selectedItem != null && selectedItem is Inventory_EquippedItem && selectedItem.itemInfo != null && selectedHero != null)
		{
			unequipItem(selectedItem as Inventory_EquippedItem);
		}
	}
	
	/// <summary>
	/// Moves the id from the hero back into the bag, saves, and redraws the bag, the worn cells and
	/// the stats.
	/// </summary>
	public void unequipItem(Inventory_BaseItem item)
	{
		handleItemClicked(null);
		
		var itemInfo = item.itemInfo;
		
		ItemsKeeper.runtime.equippedItems[selectedHero.heroName].Remove(itemInfo.id);
		ItemsKeeper.runtime.buyedItems.Add(itemInfo.id);
		ItemsKeeper.runtime.saveChangeableItems();
		
		StartCoroutine(showBuyedItems(selectedHero.heroName));
		showEquippedItems(selectedHero.heroName);
		
		updateHeroStats();

        ItemsKeeper.runtime.ApplyItems();

        SoundConstructor.runtime.SoundPlay("item_drop");
    }
	
	/// <summary>
	/// Fills each type cell with the hero's item of that type or empties it. A hero with no entry
	/// gets every cell cleared and deselected.
	/// </summary>
	private void showEquippedItems(HeroName hero)
	{
		if(ItemsKeeper.runtime.equippedItems.ContainsKey(hero))
		{
			var equippedItems = new List<Item>();
			// First throws if an equipped id is missing from ItemsKeeper.items.
			ItemsKeeper.runtime.equippedItems[hero].ForEach(a => equippedItems.Add(ItemsKeeper.runtime.items.First(b => b.id == a)));
			
			foreach(var curElem in this.equippedItems)
			{
				var curItem = equippedItems.FirstOrDefault(a => a.type == curElem.type);
				if(curItem != null)
				{
					curElem.itemInfo = curItem;
					curElem.icon.enabled = true;
				}
				else
				{
					curElem.itemInfo = null;
					curElem.icon.enabled = false;
				}
			}
		}
		else
		{
			this.equippedItems.ForEach(a => 
			{
				a.setSelected(false);
				a.itemInfo = null;
				a.icon.enabled = false;
			});
		}
	}
	
	/// <summary>
	/// This coroutine redraws one page of the bag with input off until it ends. A page of -1 means
	/// the first page, and itemToHighlightId selects that item and jumps to its page.
	/// </summary>
	private IEnumerator showBuyedItems(HeroName hero, int page = -1, int itemToHighlightId = -1)
	{
		Common.ToggleInput(false);
		
		showingBuyedItemsForHeroName = hero;
		if(page == -1)
		{
			pagination_curPage = 0;
			page = 0;
		}
		else
		{
			pagination_curPage = page;
		}
		
		// Returns every cell in the grid to the pool, which also disables its buttons.
		while(inventory_grid.transform.childCount > 0)
		{
			returnToPool(inventory_grid.transform.GetChild(0), trans_InventoryItemsInstancesParent);
		}
		
		var itemsTypesToShow = new List<ItemType>();
		if(selectedInfoTypeBtn.type == ShowingInfoType.Heroes)
		{
			itemsTypesToShow.Add(ItemType.Attack);
			itemsTypesToShow.Add(ItemType.Defense);
			itemsTypesToShow.Add(ItemType.Orb);
			itemsTypesToShow.Add(ItemType.Potion);
		}
		else if(selectedInfoTypeBtn.type == ShowingInfoType.Shop)
		{
			itemsTypesToShow.Add(ItemType.Attack);
			itemsTypesToShow.Add(ItemType.Defense);
			itemsTypesToShow.Add(ItemType.Orb);
		}
		else if(selectedInfoTypeBtn.type == ShowingInfoType.PotionsShop)
		{
			itemsTypesToShow.Add(ItemType.Potion);
		}
		
		var items = new List<Item>();
		// Each catalogue item appears once, however many copies are bought.
		items.AddRange(ItemsKeeper.runtime.items.Where(a => ItemsKeeper.runtime.buyedItems.Contains(a.id)).ToList());
		items.RemoveAll(a => !itemsTypesToShow.Contains(a.type));
		// The key true sorts first, so items fitting the hero lead. OrderByDescending is stable,
		// so catalogue order holds otherwise.
		items = items.OrderByDescending(a => (a.heroes & hero) == hero).ToList();
		
		var allItemsCount = items.Count;
		
		if(itemToHighlightId != -1)
		{
			var indexOfItemToHighlight = items.FindIndex(a => a.id == itemToHighlightId);
			// For example, index 25 gives page 2. An id that is not found gives -1 / 12 = 0, the
			// first page.
			page = indexOfItemToHighlight / 12;
			pagination_curPage = page;
		}
		
		// If the page starts past the last item, steps back one page. For example, 12 items on
		// page 1: 11 < 12, so page becomes 0.
		if(items.Count - 1 < page * 12)
		{
			page = Mathf.Max(page - 1, 0);
			pagination_curPage = page;
		}

		// Drops the earlier pages, so index 0 is now the page's first item.
		items.RemoveRange(0, page * 12);
		
		// pagination
		if(page == 0)
		{
			pagination_arrow_left.spriteName = "arrow_1_small";
			pagination_arrow_left.collider.enabled = false;
		}
		else
		{
			pagination_arrow_left.spriteName = "arrow_1_small_click";
			pagination_arrow_left.collider.enabled = true;
		}
		
		// The right arrow is active only when more than 12 items remain from this page on.
		if(items.Count <= 12)
		{
			pagination_arrow_right.spriteName = "arrow_1_small";
			pagination_arrow_right.collider.enabled = false;
		}
		else
		{
			pagination_arrow_right.spriteName = "arrow_1_small_click";
			pagination_arrow_right.collider.enabled = true;
		}
		
		// Total pages is (count - 1) / 12 + 1. For example, 25 items give 3, and 0 items give 1
		// because integer division truncates toward zero.
		pagination_lbl.text = (page + 1) + "/" + ((allItemsCount - 1) / 12 + 1);
		
		// free slots first
		var freeSlots = new List<Inventory_InventoryItem>();
		
		// Places 12 empty cells first, so the grid always holds a full page. The loop below fills
		// these same cells in order, and cells without an item stay empty.
		for(int i = 0; i < 12; i++)
		{
			var inventoryItem = getFreeInventoryItem();
			
			inventoryItem.itemInfo = null;
			inventoryItem.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);
			
			inventoryItem.transform.parent = inventory_grid.transform;
			inventoryItem.transform.localScale = Vector3.one;
			inventoryItem.transform.localPosition = Vector3.zero;
			inventoryItem.gameObject.name = "z_empty_" + i.ToString("D3");
			
			freeSlots.Add(inventoryItem);
		}
		
		inventory_grid.Reposition();
		inventory_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		
		// hero items second
		
		float delay = 0.01f / items.Count;
		
		for(int i = 0; i < items.Count && i < 12; i++)
		{
			var curItem = items[i];
			
			Inventory_InventoryItem inventoryItem = null;
			
			if(freeSlots.Count > 0)
			{
				inventoryItem = freeSlots[0];
				freeSlots.RemoveAt(0);
			}
			else
			{
				inventoryItem = getFreeInventoryItem();
			}
			
			inventoryItem.itemInfo = curItem;
			inventoryItem.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);
			
			inventoryItem.transform.parent = inventory_grid.transform;
			inventoryItem.transform.localScale = Vector3.one;
			inventoryItem.transform.localPosition = Vector3.zero;
			inventoryItem.gameObject.name = i.ToString("D3");
			
			// kostil for unselect equipped item from another hero
			if((hero & inventoryItem.itemInfo.heroes) == 0)
			{
				inventoryItem.icon.alpha = 0.5f;
			}
			else
			{
				inventoryItem.icon.alpha = 1;
			}

			if (curItem.id == itemToHighlightId)
			{
				handleItemClicked(inventoryItem);
			}
			
			inventory_grid.Reposition();
			inventory_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
			
			if(i < 16)
			{
				yield return new WaitForSeconds(delay);
			}
		}
		
		inventory_grid.Reposition();
		inventory_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		// Dragging is allowed only when more than 12 items remain.
		inventory_grid.transform.parent.GetComponent<UIDraggablePanel>().enabled = items.Count > 12;
		
		Common.ToggleInput(true);
	}
	
	private Inventory_InventoryItem getFreeInventoryItem()
	{
		// A cell is free while it is parented to the pool transform.
		var freeItem = inventoryItemsInstances.FirstOrDefault(a => a.transform.parent == trans_InventoryItemsInstancesParent);
		if(freeItem == null)
		{
			// With no free cell, clones the first instance and removes the clone's UIPanel. The
			// clone is not parked, because the caller parents it into the grid.
			freeItem = (Instantiate(inventoryItemsInstances[0].gameObject) as GameObject).GetComponent<Inventory_InventoryItem>();
			if (freeItem.GetComponent<UIPanel>() != null)
			{
				Destroy(freeItem.GetComponent<UIPanel>());
			}
			inventoryItemsInstances.Add(freeItem);
		}
		
		return freeItem;
	}
	
	/// <summary>
	/// If the price exceeds the gold, the money shop opens and nothing is bought. Otherwise gold is
	/// charged, the id is added to the bag and saved, and the full bag is redrawn with the new item
	/// selected.
	/// </summary>
	public void handleBuyButtonClicked(Inventory_ShopItem item)
	{
		if(item.itemInfo.CurBuyPrice > GlobalDataKeeper.goldCount)
		{
			showNotEnoughMoneyPopup();
			return;
		}

		SoundConstructor.runtime.SoundPlay("buy_item");
		
		GlobalDataKeeper.goldCount -= item.itemInfo.CurBuyPrice;
		
		var flurryParams = new Dictionary<string, string>()
		{
			{"item_id", item.itemInfo.id.ToString()},
			{"level", RuntimeGDK.runtime.levelToPlay.num.ToString()}
		};
		GameApi.FlurryLogEventWithParams("buy_item", flurryParams);
		
		ItemsKeeper.runtime.buyedItems.Add(item.itemInfo.id);
		ItemsKeeper.runtime.saveChangeableItems();
		
		StartCoroutine(showBuyedItems(HeroName.All, -1, item.itemInfo.id));
	}

	/// <summary>
	/// This coroutine fills the shop grid one item per frame, with input off and the loading panel
	/// on. The panel stays transparent until it finishes.
	/// </summary>
	private IEnumerator showShopItems(ItemsCategories category)
	{
		Common.ToggleInput(false);
		if(shop_PanelLoading != null)
		{
			shop_PanelLoading.SetActive(true);
		}
		
		while(itemShop_grid.transform.childCount > 0)
		{
			returnToPool(itemShop_grid.transform.GetChild(0), trans_ItemShopItemsInstancesParent);
		}

        itemShop_grid.transform.parent.parent.GetComponent<UIPanel>().Refresh();

		var itemsPanel = itemShop_grid.transform.parent.GetComponent<UIPanel>();
		
		// Stops any fade still running, so alpha 0 holds during the fill.
		if(itemsPanel.GetComponent<TweenAlpha>() != null)
		{
			itemsPanel.GetComponent<TweenAlpha>().Reset();
			itemsPanel.GetComponent<TweenAlpha>().enabled = false;
		}
		
		itemsPanel.alpha = 0;
		
		var itemsTypesToShow = new List<ItemType>();
		if(selectedInfoTypeBtn.type == ShowingInfoType.Shop)
		{
			if(category == ItemsCategories.Attack || category == ItemsCategories.All)
			{
				itemsTypesToShow.Add(ItemType.Attack);
			}
			if(category == ItemsCategories.Defense || category == ItemsCategories.All)
			{
				itemsTypesToShow.Add(ItemType.Defense);
			}
			if(category == ItemsCategories.Artefact || category == ItemsCategories.All)
			{
				itemsTypesToShow.Add(ItemType.Orb);
			}
		}
		else if(selectedInfoTypeBtn.type == ShowingInfoType.PotionsShop)
		{
			itemsTypesToShow.Add(ItemType.Potion);
		}
		
		// get only level-related items
		var levelItems = new List<Item>();
		levelItems.AddRange(ItemsKeeper.runtime.items);
		// Keeps items whose level range contains the current level, because Clamp returns the
		// level unchanged only when minLvl <= level <= maxLvl. For example, level 5 with range
		// 2..4 clamps to 4, so the item is dropped.
		levelItems.RemoveAll(a => Mathf.Clamp(RuntimeGDK.runtime.levelToPlay.num, a.minLvl, a.maxLvl) != RuntimeGDK.runtime.levelToPlay.num);
		levelItems.RemoveAll(a => !itemsTypesToShow.Contains(a.type));
		
		var equipItemsId = new List<int>();
		foreach(var curItem in ItemsKeeper.runtime.equippedItems)
		{
			equipItemsId.AddRange(curItem.Value);
		}
		
		// Items unlocked at higher levels come first.
		var preAddItems = levelItems.OrderByDescending(a => a.minLvl).ToList();
		
		List<Item> categoryItems;
		if (selectedInfoTypeBtn.type == ShowingInfoType.PotionsShop)
		{
			// The potion split reads selectedItemCategory, not the category parameter.
			if(selectedItemCategory.category == ItemsCategories.Artefact)
			{
				categoryItems = preAddItems.Where(a=> a.potionParams.type == PotionModifyers.PotionType.MovingSpeed).ToList();
			}
			else if(selectedItemCategory.category == ItemsCategories.Attack)
			{
				categoryItems = preAddItems.Where(a=> a.potionParams.type == PotionModifyers.PotionType.Invisible || 
				                                 a.potionParams.type == PotionModifyers.PotionType.Damage).ToList();
			}
			else if(selectedItemCategory.category == ItemsCategories.Defense)
			{
				categoryItems = preAddItems.Where(a=> a.potionParams.type == PotionModifyers.PotionType.Life || 
				                                 a.potionParams.type == PotionModifyers.PotionType.Invulnerable).ToList();
			}
			else
			{
				categoryItems = preAddItems;
			}
		}
		else
		{
			categoryItems = preAddItems;
		}
		
		var items = categoryItems.ToList();
		// With nothing to list, shows BuyAllLabel instead of cells.
		if (items.Count == 0)
		{
			BuyAllLabel.SetActive(true);
		}
		else
		{
			BuyAllLabel.SetActive(false);
		}
		
		// Lists every matching item in range whether bought or not. Each frame adds one cell.
		for(int i = 0; i < items.Count; i++)
		{
			var curItem = items[i];

			var shopItem = getFreeShopItem();
			
			shopItem.itemInfo = curItem;
			
			shopItem.transform.parent = itemShop_grid.transform;
			shopItem.transform.localScale = Vector3.one;
			shopItem.transform.localPosition = Vector3.zero;
			shopItem.gameObject.name = i.ToString("D3");
			
			itemShop_grid.Reposition();
			// Resets scrolling once, on the first cell, and again after the loop.
			if(i == 0)
			{
				itemShop_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
			}
			
			yield return true;
		}
		
		itemShop_grid.Reposition();
		itemShop_grid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		if(shop_PanelLoading != null)
		{
			shop_PanelLoading.SetActive(false);
		}
		itemsPanel.alpha = 1;
		
		Common.ToggleInput(true);
	}

    private void ShowNewItemMarkers()
    {
        // Level 1 shows no new-item markers.
        if(RuntimeGDK.runtime.levelToPlay.num == 1)
        {
            return;
        }

        var newItems = new List<Item>();
        // An item counts as new when it unlocks exactly at this level and is not in the bag.
        // Non-potions mark menu entry 1 and potions mark entry 2.
        newItems.AddRange(ItemsKeeper.runtime.items.Where(a => a.minLvl == RuntimeGDK.runtime.levelToPlay.num &&
                                                          !ItemsKeeper.runtime.buyedItems.Contains(a.id)).ToList());
        bool isAnyNewPotionAvailable = newItems.Count(item => item.type == ItemType.Potion) != 0;
        bool isAnyNewItemAvailable = newItems.Count(item => item.type != ItemType.Potion) != 0;

        menuCataloge[1].NewMarkerActivate(RuntimeGDK.runtime.levelToPlay.num, isAnyNewItemAvailable);
        menuCataloge[2].NewMarkerActivate(RuntimeGDK.runtime.levelToPlay.num, isAnyNewPotionAvailable);
    }

    void OnEnable()
	{
		// While this screen is enabled, the inventory back button replaces the normal one.
		// OnDisable swaps them back.
		WindowThrough.runtime.btnBack_inventory.SetActive(true);
		WindowThrough.runtime.btnBack_normal.SetActive(false);

	    Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	
	void OnDisable()
	{
		WindowThrough.runtime.btnBack_inventory.SetActive(false);
		WindowThrough.runtime.btnBack_normal.SetActive(true);
	}
	
	/// <summary>
	/// Re-enables the button messages that returnToPool turned off.
	/// </summary>
	private Inventory_ShopItem getFreeShopItem()
	{
		var freeItem = itemShopItemsInstances.FirstOrDefault(a => a.transform.parent == trans_ItemShopItemsInstancesParent);
		if(freeItem == null)
		{
			freeItem = createShopItem();
		}
		
		freeItem.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);
		
		return freeItem;
	}
	
	/// <summary>
	/// The clone is parked under the pool transform, which marks it free.
	/// </summary>
	private Inventory_ShopItem createShopItem()
	{
		var freeItem = (Instantiate(itemShopItemsInstances[0].gameObject) as GameObject).GetComponent<Inventory_ShopItem>();
		if (freeItem.GetComponent<UIPanel>() != null)
		{
			Destroy(freeItem.GetComponent<UIPanel>());
		}
		itemShopItemsInstances.Add(freeItem);
		freeItem.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = true);
		freeItem.transform.parent = trans_ItemShopItemsInstancesParent;
		return freeItem;
	}

	/// <summary>
	/// Damage is built in this order: base, plus flat item bonuses, times each worn item's
	/// attackItemModifyValue (values under 1 count as 1), then plus any bought percent upgrade.
	/// Health gets no multiplier. For example, base 20 with +10 from items and one 1.5 modifier
	/// gives 45, and a 20% upgrade makes 54.
	/// </summary>
	public void updateHeroStats()
	{
		// ----------------------------- Upgrades Update GUI -------------------------
		if (selectedHero == null)
		{
			lbl_heroName.text = "--";
			
			lbl_heroHealth.text = "--";
			lbl_heroAttack.text = "--";
			
			return;
		}
		
		// Loads and initialises the hero data on first use.
		if (!GlobalDataKeeper.wasInited)
		{
			GlobalDataKeeper.Load();
			GlobalDataKeeper.Init();
		}
		
		var hero = GlobalDataKeeper.heroes[selectedHero.heroName.ToString()];
		
		lbl_heroName.GetComponent<UILocalize>().key = selectedHero.heroName.ToString();
		lbl_heroName.GetComponent<UILocalize>().Localize();
		
		// default values
		
		var curDamage = hero.CurDamage;
		float curHealth = hero.CurHealth;
			// add damage and health depending on the equipped items
		
		float itemDamage = 0;
		float itemHealth = 0;
		 
		if(ItemsKeeper.runtime.equippedItems.ContainsKey(selectedHero.heroName))
		{
			foreach(var curItemId in ItemsKeeper.runtime.equippedItems[selectedHero.heroName])
			{
				var curItem = ItemsKeeper.runtime.GetItemByID(curItemId);
				itemDamage += curItem.itemParams.bonusDmg_abs;
				itemHealth += curItem.itemParams.bonusHP_abs;
			}
			
			// add another stuff from items
			foreach(var curItemId in ItemsKeeper.runtime.equippedItems[selectedHero.heroName])
			{
				var curItem = ItemsKeeper.runtime.GetItemByID(curItemId);
				itemDamage *= Mathf.Max(1, curItem.itemParams.attackItemModifyValue);
			}
		}
		
		curDamage += itemDamage;
		curHealth += itemHealth;
		// add upgrades value in %
		if (GlobalDataKeeper.boughtUpgrades.Contains((int) TrapsUpgrades.PlusHeroDamagePercent))
		{
			curDamage += (curDamage * RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroDamagePercent) / 100.0f);
		}
		if (GlobalDataKeeper.boughtUpgrades.Contains((int) TrapsUpgrades.PlusHeroHPPercent))
		{
			curHealth += (curHealth * RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroHPPercent) / 100.0f);
		}
		
		lbl_heroAttack.text = Mathf.Round(curDamage).ToString();
		lbl_heroHealth.text = Mathf.Round(curHealth).ToString();
	}
	
	/// <summary>
	/// Shows only the chosen category's items and refreshes their info. It then selects the first
	/// upgrade that is not full, or the last one if all are full.
	/// </summary>
	public void btnUpgradeCategoryClicked(Inventory_UpgradeCategory btn)
	{
		if(selectedUpgradeCategory == btn)
		{
			return;
		}
		
		if(selectedUpgradeCategory != null)
		{
			selectedUpgradeCategory.isSelected = false;	
		}
		
		selectedUpgradeCategory = btn;

		foreach (var curCategory in upgradeCategoriesButtons)
		{
			curCategory.upgradesItemsParent.SetActive(curCategory == selectedUpgradeCategory);
		}

		if(selectedUpgradeCategory != null)
		{
			selectedUpgradeCategory.isSelected = true;
			selectedUpgradeCategory.updateItemsInfo();
			
			var curItem = selectedUpgradeCategory.upgradesItems.FirstOrDefault(a => !RuntimeGDK.runtime.GetUpgradeIsFull(a.upgradeType));
			if(curItem == null)
			{
				curItem = selectedUpgradeCategory.upgradesItems.Last();
			}
			btnUpgradeItemClicked(curItem);
		}
	}
	
	/// <summary>
	/// Re-clicking the selected upgrade does nothing. Otherwise it redraws the info panel and the
	/// hero stats.
	/// </summary>
	public void btnUpgradeItemClicked(Inventory_UpgradeItem item)
	{
		if(selectedUpgradeItem == item)
		{
			return;
		}
		
		if(selectedUpgradeItem != null)
		{
			selectedUpgradeItem.isSelected = false;	
		}
		
		selectedUpgradeItem = item;
		
		if(selectedUpgradeItem != null)
		{
			selectedUpgradeItem.isSelected = true;
		}
		
		showUpgradeInfo(selectedUpgradeItem);
		
		updateHeroStats();
	}

	/// <summary>
	/// The level is the bought step. At 0, the step-0 text shows grayed with no next line. At 3,
	/// step 2's text shows as current and step 3's text shows grayed. Steps 1 and 2 show step - 1
	/// as current and the step's own text as next. For example, step 2 shows the _1 text as level 2
	/// and the _2 text as level 3.
	/// </summary>
	private void showUpdateDes(Inventory_UpgradeItem upgrade)
	{
		int curLevel = RuntimeGDK.runtime.GetUpgradeStep(upgrade.upgradeType);
		int level = curLevel;
		
		if (level == 0) // active
		{
			lbl_Upgrade_DescriptionIndex.getLocalize().key = "upgrade_level_" + level;
			lbl_Upgrade_DescriptionIndex.getLocalize().Localize();
            lbl_Upgrade_DescriptionIndex.color = Color.gray;

            lbl_Upgrade_Description.getLocalize().key = "upgrade_desc_" + (int)upgrade.upgradeType + "_" + level;
            lbl_Upgrade_Description.getLocalize().Localize();
            lbl_Upgrade_Description.color = Color.gray;

			lbl_Upgrade_DescriptionUpIndex.gameObject.SetActive(false);
			lbl_Upgrade_DescriptionUp.gameObject.SetActive(false);
		}
		else if (level == 3) // old and last
		{
			lbl_Upgrade_DescriptionIndex.getLocalize().key = "upgrade_level_" + level;
			lbl_Upgrade_DescriptionIndex.getLocalize().Localize();
            lbl_Upgrade_DescriptionIndex.color = Color.white;

			lbl_Upgrade_Description.getLocalize().key = "upgrade_desc_" + (int)upgrade.upgradeType + "_" + (level - 1);
			lbl_Upgrade_Description.getLocalize().Localize();
            lbl_Upgrade_Description.color = Color.white;
			
			lbl_Upgrade_DescriptionUpIndex.gameObject.SetActive(false);
			lbl_Upgrade_DescriptionUp.gameObject.SetActive(true);

            lbl_Upgrade_DescriptionUp.getLocalize().key = "upgrade_desc_" + (int)upgrade.upgradeType + "_" + curLevel;
            lbl_Upgrade_DescriptionUp.getLocalize().Localize();
            lbl_Upgrade_DescriptionUp.color = Color.gray;
		}
		else
		{
			lbl_Upgrade_DescriptionUpIndex.gameObject.SetActive(true);
			lbl_Upgrade_DescriptionUp.gameObject.SetActive(true);

			lbl_Upgrade_DescriptionIndex.getLocalize().key = "upgrade_level_" + level;
			lbl_Upgrade_DescriptionIndex.getLocalize().Localize();
            lbl_Upgrade_DescriptionIndex.color = Color.white;
			
			lbl_Upgrade_Description.getLocalize().key = "upgrade_desc_" + (int)upgrade.upgradeType + "_" + (level - 1);
			lbl_Upgrade_Description.getLocalize().Localize();
            lbl_Upgrade_Description.color = Color.white;

			lbl_Upgrade_DescriptionUpIndex.getLocalize().key = "upgrade_level_" + (curLevel + 1);
			lbl_Upgrade_DescriptionUpIndex.getLocalize().Localize();
            lbl_Upgrade_DescriptionUpIndex.color = Color.gray;

            lbl_Upgrade_DescriptionUp.getLocalize().key = "upgrade_desc_" + (int)upgrade.upgradeType + "_" + curLevel;
            lbl_Upgrade_DescriptionUp.getLocalize().Localize();
            lbl_Upgrade_DescriptionUp.color = Color.gray;
        }
	}
	
	private void showUpgradeInfo(Inventory_UpgradeItem upgrade)
	{
		if(upgrade.upgradeType != TrapsUpgrades.UnlockSpring)
		{
			// The buy button is hidden once the upgrade is full.
			upgrade_BuyButton.SetActive(!RuntimeGDK.runtime.GetUpgradeIsFull(upgrade.upgradeType));
		}
		else
		{
			upgrade.upgradeType = TrapsUpgrades.UnlockDisableFly;
			upgrade_BuyButton.SetActive(false);
		}
		
		lbl_Upgrade_Name.getLocalize().key = "upgrade_name_" + (int)upgrade.upgradeType;
		lbl_Upgrade_Name.getLocalize().Localize();
		
		showUpdateDes(upgrade);
		
		lbl_Upgrade_Price.text = RuntimeGDK.runtime.GetUpgradePrice(upgrade.upgradeType).ToString();

        // Grays the whole button while the upgrade is unavailable and restores the cached colors
        // otherwise.
        if (upgrade_BuyButton_WidgetsDefaultColor == null)
        {
            upgrade_BuyButton_WidgetsDefaultColor = new Dictionary<UIWidget, Color>();
            var allUpgradeWidgets = upgrade_BuyButton.GetComponentsInChildren<UIWidget>(true).ToList();
            foreach (var curWidget in allUpgradeWidgets)
            {
                upgrade_BuyButton_WidgetsDefaultColor.Add(curWidget, curWidget.color);
            }
        }

        foreach (var curAllWidgetsInfo in upgrade_BuyButton_WidgetsDefaultColor)
        {
            curAllWidgetsInfo.Key.color = upgrade.isAvailable ? curAllWidgetsInfo.Value : Color.gray;
        }

		// Only the first BoxCollider found under the button is switched.
		upgrade_BuyButton.GetComponentsInChildren<BoxCollider>(true)[0].enabled = upgrade.isAvailable;

		lbl_Upgrade_Unavailable.gameObject.SetActive(!upgrade.isAvailable);
	}
	
	/// <summary>
	/// Both price reads happen before the step changes, so the charge is for the step being bought.
	/// boughtUpgrades and boughtUpgradesSteps are parallel lists that share an index.
	/// </summary>
	public void btnUpgradeBuyClicked()
	{
		var upgradeInfo = RuntimeGDK.runtime.GetUpgrade(selectedUpgradeItem.upgradeType);
		
		if(RuntimeGDK.runtime.GetUpgradePrice(upgradeInfo.type) > GlobalDataKeeper.goldCount)
		{
			showNotEnoughMoneyPopup();
			
			return;
		}
		
		GlobalDataKeeper.goldCount -= RuntimeGDK.runtime.GetUpgradePrice(upgradeInfo.type);
		
		// buy
		if(!GlobalDataKeeper.boughtUpgrades.Contains((int)upgradeInfo.type))
		{
			GlobalDataKeeper.boughtUpgrades.Add((int)upgradeInfo.type);
			// A new upgrade starts at step 1, and any later purchase increments the step at the
			// same index.
			GlobalDataKeeper.boughtUpgradesSteps.Add(1);
		}
		else
		{
			var curIndex = GlobalDataKeeper.boughtUpgrades.IndexOf((int)upgradeInfo.type);
			GlobalDataKeeper.boughtUpgradesSteps[curIndex]++;
		}
		
		selectedUpgradeCategory.updateItemsInfo();
		selectedUpgradeCategory.BuyEffect();
		showUpgradeInfo(selectedUpgradeItem);
		
		var flurryParams = new Dictionary<string, string>()
		{
			{"upgrade" + upgradeInfo.editor_name, upgradeInfo.step.ToString()},
			{"level", RuntimeGDK.runtime.levelToPlay.num.ToString()}
		};
		GameApi.FlurryLogEventWithParams("buy_upgrade", flurryParams);

        SoundConstructor.runtime.SoundPlay("buy_item");
    }
	
	public void showNotEnoughMoneyPopup()
	{
		var noMoneyWindow = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowMoneyShop);
		noMoneyWindow.gameObject.SetActive(true);
	}
	
	#region Pagination

	/// <summary>
	/// Prev from page 0 passes -1, which showBuyedItems treats as the first page. Next past the end
	/// is stepped back there.
	/// </summary>
	private void btnPaginationPrevClicked()
	{
		StartCoroutine(showBuyedItems(showingBuyedItemsForHeroName, pagination_curPage - 1));
	}
	
	private void btnPaginationNextClicked()
	{
		StartCoroutine(showBuyedItems(showingBuyedItemsForHeroName, pagination_curPage + 1));
	}

	#endregion
	
	/// <summary>
	/// Disabling the button messages makes parked cells ignore clicks. Being under the pool
	/// transform is what marks a cell free.
	/// </summary>
	public void returnToPool(Transform obj, Transform pool)
	{
		obj.GetComponentsInChildren<UIButtonMessage>(true).ToList().ForEach(a => a.enabled = false);
		obj.parent = pool;
		obj.localPosition = Vector3.zero;
	}

	void OnDestroy()
	{
		runtime = null;
		
		tutorial.OnTutorNext -= OnTutorClose;
	}
	
	public GameObject RateWindow;

	/// <summary>
	/// The rate window opens only when RateIndex is 3.
	/// </summary>
	public void ShowRateWindow()
	{
		int rateIndex = RuntimeGDK.runtime.RateIndex;

		if (rateIndex == 3)
		{
			RateWindow.gameObject.SetActive(true);
		}
	}
}
