/*
 * Exercises the inventory scene opened from the map: hero slots, the item bag, the shop and potion
 * tabs, upgrades, tutorials, the money shop and the rate prompt. Open seeds a returning player who
 * has won level 1 and seen the shop tutorial, and Enter then walks from the main menu to the
 * inventory. Tests that must change runtime state before the scene loads call Play.Returning and
 * Enter themselves. Small getters read gold, items, slots and upgrade steps from the runtime
 * statics, Listed reads item ids from a grid, and NoErrors fails on anything the game logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>A returning player (level 1 won, shop tutorial seen) opens the inventory from the map.</summary>
    static Play Open(params string[] savedInts)
    {
        // The fixed ints come first, and the caller's ints are added after them.
        var play = Play.Returning(new[] { "Level_1_mode_Normal=1", "WindowInventoryTutor=1" }.Concat(savedInts).ToArray());
        Enter(play);
        return play;
    }

    /// <summary>
    /// Walks from the main menu through the map to the inventory. Tests that change state before
    /// the scene loads call this after making the change.
    /// </summary>
    static void Enter(Play play) { play.Run("click Play", "wait 1", "click BtnInventory", "wait 2"); }
    static int Gold { get { return GlobalDataKeeper.goldCount; } }
    static ItemsKeeper Items { get { return ItemsKeeper.runtime; } }
    /// <summary>
    /// Copies the slots, so each test compares a snapshot rather than the live list.
    /// </summary>
    static HeroName[] Slots { get { return RuntimeGDK.runtime.heroSlotsHeroes.ToArray(); } }
    static int Step(TrapsUpgrades u) { return RuntimeGDK.runtime.GetUpgradeStep(u); }
    static string Text(string name) { return Play.Get<UILabel>(name).text; }
    static string Key(string name) { return Play.Get<UILocalize>(name).key; }
    static void NoErrors() { Assert.Equal("", Play.Errors); }

    static int[] Listed(string grid)
    {
        // Only cells that hold an item count. Ids come back in the grid's child order, which is
        // the order the tests compare.
        return Play.Find(grid).GetComponentsInChildren<Inventory_BaseItem>().Where(a => a.itemInfo != null).Select(a => a.itemInfo.id).ToArray();
    }

    [Fact]
    public void TheInventoryShowsSavedSlotsSwitchesTabsAndMarksNewItems()
    {
        // Seeds slot index 1 with state 2 and hero 4, which reads back as Knight beside the
        // default Archer in slot 0.
        using (var play = Open("levelToPlay=2", "hero_slot_state_1=2", "hero_slot_hero_1=4"))
        {
            Assert.Equal(new[] { HeroName.Archer, HeroName.Knight, HeroName.None, HeroName.None }, Slots);
            Assert.NotNull(Play.Find("Hero3/unlocked"));
            Assert.Equal("Archer", Text("Stats/Hero"));
            // With level 2 to play, the Shop tab carries a new mark and the Potions tab does not.
            Assert.NotNull(Play.Find("02_btnInfoType_Shop/new"));
            Assert.Null(Play.Find("03_btnInfoType_Potions/new"));
            play.Run("click 02_btnInfoType_Shop", "wait 1");
            // Item 6 is listed first, and its cell 000 is marked new.
            Assert.Equal(new[] { 6, 1, 2, 3, 4, 5 }, Listed("ShopGrid"));
            Assert.NotNull(Play.Find("000/New"));
            play.Run("click 03_btnInfoType_Potions", "wait 1");
            // Once the shop tab has been seen, ShopLevelNewMarker holds level 2.
            Assert.Equal(2, RuntimeGDK.runtime.ShopLevelNewMarker);
            Assert.Equal(9, Listed("ShopGrid").Length);
            play.Run("click 04_btnInfoType_Upgrades", "wait 1");
            Assert.NotNull(Play.Find("UpItems2/Up05"));
            Assert.Null(Play.Find("ShopPanel"));
            NoErrors();
        }
    }

    [Fact]
    public void AShopItemLosesItsNewMarkOnceTheShopTabWasSeenOnItsLevel()
    {
        // With ShopLevelNewMarker already at the level to play, item 6 is still listed first but
        // has no new mark.
        using (var play = Open("levelToPlay=2", "ShopLevelNewMarker=2"))
        {
            play.Run("click 02_btnInfoType_Shop", "wait 1");
            Assert.Equal(6, Listed("ShopGrid")[0]);
            Assert.Null(Play.Find("000/New"));
            NoErrors();
        }
    }

    [Fact]
    public void AnEmptySlotSellsAHeroAndTooLittleGoldOpensTheMoneyShop()
    {
        using (var play = Open("goldCount=500"))
        {
            // An empty slot opens the hero shop. The Knight costs 300, so 500 gold drops to 200
            // and slot index 1 saves hero 4.
            play.Run("click Hero2/border", "wait 1");
            Assert.Equal("300", Text("Knight/Price"));
            play.Run("click Knight/Buy", "wait 1");
            Assert.Equal(HeroName.Knight, Slots[1]);
            Assert.Equal(4, PlayerPrefs.GetInt("hero_slot_hero_1"));
            Assert.Equal(200, Gold);
            // The Mage costs more than the 200 gold left, so the money shop opens, the slot stays
            // empty and the gold is untouched.
            play.Run("click Hero3/border", "wait 1", "click Mage/Buy", "wait 1");
            Assert.NotNull(Play.Find("WindowMoneyShop"));
            Assert.Equal(HeroName.None, Slots[2]);
            Assert.Equal(200, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void ALockedSlotIsSoldAtThePriceOfTheNextSlot()
    {
        using (var play = Play.Returning("Level_1_mode_Normal=1", "WindowInventoryTutor=1", "goldCount=1500"))
        {
            // RuntimeGDK.Load turns a saved locked slot into an unlocked one, so the lock is set here.
            RuntimeGDK.runtime.heroSlotsStates[3] = Inventory_HeroButton.State.locked;
            // The lock is set before Enter so that the scene is built with it.
            Enter(play);
            play.Run("click Hero4/border", "wait 1");
            // Slot 4 costs 1000. Left accepts, which saves state 1 for slot index 3 and takes the
            // gold from 1500 to 500.
            Assert.Equal("Buy a slot for 1000 stars?", Text("WindowPopup/Text"));
            play.Run("click Left", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("hero_slot_state_3"));
            Assert.Equal(500, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void ASelectedHeroShowsStatsTurnsByDragAndADeadOneIsRevived()
    {
        using (var play = Open("deadHero_Archer_isDead=1", "goldCount=500"))
        {
            // The dead Archer is selected by default; it shows attack 30 and health 65, and its
            // slot has a dead mark.
            Assert.Equal("30 65", Text("Stats/Attack") + " " + Text("Stats/Health"));
            Assert.NotNull(Play.Find("Hero1/dead"));
            play.Run("wait 3");
            Transform model = Play.Find("ModelArcher").transform;
            float before = model.localRotation.eulerAngles.y;
            play.Run("drag HeroVisual Hero1", "wait 3");
            // Folds the change in yaw into the shortest turn, from 0 to 180. From 10 to 200
            // degrees: (190 + 540) % 360 = 10, minus 180 is -170, and the absolute value is 170.
            // The drag must turn the model by at least 90 degrees.
            Assert.InRange(System.Math.Abs((model.localRotation.eulerAngles.y - before + 540) % 360 - 180), 90f, 180f);
            // Reviving costs 100 here, taking 500 to 400, and it removes the Reanimate object.
            play.Run("click Reanimate/Price", "wait 1");
            Assert.Null(Play.Find("Reanimate"));
            Assert.False(RuntimeGDK.runtime.isHeroDead("Archer"));
            Assert.Equal(400, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void ItemsAreInspectedEquippedUnequippedAndSoldWithoutLosingASpareCopy()
    {
        using (var play = Open("goldCount=1000"))
        {
            // Buys two copies of item 1 (cell 000), then selects it in the bag to show its info.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click 000/Buy/bg", "click 000/Buy/bg", "click 01_btnInfoType_Heroes", "wait 1", "click 000/btn");
            Assert.Equal("Hunter's bow 5 50", Text("ItemInfo/Name") + " " + Text("ItemInfo/Stat") + " " + Text("BtnSell/lbl_price"));
            // Equipping moves one copy to the Archer: attack goes from 30 to 35, and one copy of 1
            // stays in buyedItems. Unequipping puts the copy back.
            play.Run("click BtnEquip/bg", "wait 1");
            Assert.Equal(new[] { 1 }, Items.equippedItems[HeroName.Archer]);
            Assert.Equal(new[] { 1 }, Items.buyedItems);
            Assert.Equal("35", Text("Stats/Attack"));
            play.Run("click BtnUnequip/bg", "wait 1");
            Assert.Equal(new[] { 1, 1 }, Items.buyedItems);
            // Equips again, selects the attack slot and asks to sell, which brings up a
            // confirmation popup.
            play.Run("click 000/btn", "click BtnEquip/bg", "wait 1", "click EqAttack/btn", "click BtnSell/bg", "wait 1");
            Assert.Equal("Are you sure?", Text("WindowPopup/Text"));
            // Right declines and nothing is sold; the second try, with Left, sells the worn copy.
            // Two buys and one sale at 50 leave 850.
            play.Run("click Right", "wait 1", "click EqAttack/btn", "click BtnSell/bg", "wait 1", "click Left", "wait 1");
            Assert.Equal(850, Gold);
            Assert.Empty(Items.equippedItems[HeroName.Archer]);
            // The spare copy stays owned and is saved as the string "1".
            Assert.Equal("1", PlayerPrefs.GetString("buyedItems"));
            NoErrors();
        }
    }

    [Fact]
    public void AHeroWhoWearsNothingShowsEmptySlotsAfterOneWhoWearsAnItem()
    {
        using (var play = Open("goldCount=1000", "hero_slot_state_1=2", "hero_slot_hero_1=4"))
        {
            // Slot index 1 holds the Knight. One copy of item 1 is bought and dragged onto the
            // Archer, then the Knight is selected.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click 000/Buy/bg", "click 01_btnInfoType_Heroes", "wait 1");
            play.Run("drag 000/btn HeroVisual", "wait 1", "click Hero2/border", "wait 1");
            Assert.Equal("Knight", Text("Stats/Hero"));
            // The Knight wears nothing, so his attack slot opens no item info, even though the
            // Archer's item was shown last.
            play.Run("click EqAttack/btn");
            Assert.Null(Play.Find("ItemInfo"));
            play.Run("click Hero1/border", "wait 1", "click EqAttack/btn");
            Assert.Equal("Hunter's bow", Text("ItemInfo/Name"));
            NoErrors();
        }
    }

    [Fact]
    public void ItemsAreEquippedUnequippedAndSoldByDrag()
    {
        using (var play = Open("goldCount=1000"))
        {
            // Buys items 1 and 2 (cells 000 and 001) and drags each onto the Archer; the second
            // drag goes onto the defence slot.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click 000/Buy/bg", "click 001/Buy/bg", "click 01_btnInfoType_Heroes", "wait 1");
            play.Run("drag 000/btn HeroVisual", "wait 1", "drag 000/btn EqDefense/btn", "wait 1");
            Assert.Equal(new[] { 1, 2 }, Items.equippedItems[HeroName.Archer]);
            // Dragging the worn attack item onto an empty bag cell unequips it back into
            // buyedItems.
            play.Run("drag EqAttack/btn z_empty_005/btn", "wait 1");
            Assert.Equal(new[] { 1 }, Items.buyedItems);
            // Dragging it onto the shop panel sells it after Left confirms. With item 1 at 100 and
            // item 2 at 120: 1000 − 100 − 120 + 50 = 830.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "drag 000/btn shop_itemsPanel_Collider", "wait 1", "click Left", "wait 1");
            Assert.Empty(Items.buyedItems);
            Assert.Equal(830, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void OwnedItemsPageTwelveAtATime()
    {
        using (var play = Play.Returning("Level_1_mode_Normal=1", "WindowInventoryTutor=1"))
        {
            // Thirteen items are added before the scene loads, so the bag needs two pages of
            // twelve.
            Items.buyedItems.AddRange(new[] { 1, 2, 3, 4, 5, 51, 52, 53, 54, 55, 56, 57, 58 });
            Enter(play);
            Assert.Equal(12, Listed("BagGrid").Length);
            Assert.Equal("1/2", Text("Page"));
            play.Run("click PageNext", "wait 1");
            // Page 2 holds the one item left over, which is id 4.
            Assert.Equal(new[] { 4 }, Listed("BagGrid"));
            Assert.Equal("2/2", Text("Page"));
            play.Run("click PagePrev", "wait 1");
            Assert.Equal("1/2", Text("Page"));
            NoErrors();
        }
    }

    [Fact]
    public void TheShopListsByCategoryAndLevelAndSellsForGold()
    {
        using (var play = Open("goldCount=200"))
        {
            // Attack lists items 1, 4 and 5. Defence cell 000 is item 2, bought for 120, which
            // takes 200 to 80.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click CatAttack", "wait 1");
            Assert.Equal(new[] { 1, 4, 5 }, Listed("ShopGrid"));
            play.Run("click CatDefense", "wait 1", "click 000/Buy/bg", "wait 1");
            Assert.Equal(new[] { 2 }, Items.buyedItems);
            Assert.Equal(80, Gold);
            play.Run("click 03_btnInfoType_Potions", "wait 1", "click CatDefense", "wait 1");
            Assert.Equal(new[] { 57, 58 }, Listed("ShopGrid"));
            Assert.Equal("Immunity 5 s", Text("000/Stat") + " " + Text("000/ForHero"));
            // The artefact bought is item 55 at 40, leaving 40. The fourth item in All costs more
            // than that, so the money shop opens and the gold stays at 40.
            play.Run("click CatArtefact", "wait 1", "click 000/Buy/bg", "wait 1");
            Assert.Equal(new[] { 2, 55 }, Items.buyedItems);
            play.Run("click CatAll", "wait 1", "click 003/Buy/bg", "wait 1");
            Assert.NotNull(Play.Find("WindowMoneyShop"));
            Assert.Equal(40, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void UpgradesAreBoughtStepByStepAndStayGreyUntilTheirPrerequisitesAreFull()
    {
        using (var play = Open("goldCount=1000"))
        {
            // Buys one step of PlusHeroHPPercent, after which the price shown for its next step is
            // 200.
            play.Run("click 04_btnInfoType_Upgrades", "wait 1", "tap UpgradeBuy", "wait 1");
            Assert.Equal(1, Step(TrapsUpgrades.PlusHeroHPPercent));
            Assert.Equal("200", Text("UpgradeInfo/Price"));
            // Up07 is grey and unavailable while Up05 is not full, so trying to buy it changes
            // nothing.
            play.Run("click Up07", "wait 1", "tap UpgradeBuy", "wait 1");
            Assert.Equal("ico_upgrade_gray", Play.Get<UISprite>("Up07/i").spriteName);
            Assert.NotNull(Play.Find("UpgradeInfo/Unavailable"));
            Assert.Equal(0, Step(TrapsUpgrades.PlusHeroDamagePercent));
            // Two steps fill Up05 and its buy button goes away, after which Up07 can be bought.
            // The four steps cost 800 of the 1000 gold.
            play.Run("click Up05", "wait 1", "tap UpgradeBuy", "tap UpgradeBuy", "wait 1");
            Assert.Null(Play.Find("UpgradeBuy"));
            play.Run("click Up07", "wait 1", "tap UpgradeBuy", "wait 1");
            Assert.Equal(1, Step(TrapsUpgrades.PlusHeroDamagePercent));
            Assert.Equal(200, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void TheShopTutorialGivesGoldLeadsThroughItsStepsAndIsRemembered()
    {
        // WindowInventoryTutor is not seeded here, so the shop tutorial starts on entry.
        using (var play = Play.Returning("Level_1_mode_Normal=1", "goldCount=100"))
        {
            Enter(play);
            Assert.Equal("S1_T1", Key("Tutorial/Text"));
            // Confirming the first step grants 200 gold, taking 100 to 300.
            play.Run("click Confirm", "wait 1");
            Assert.Equal(300, Gold);
            // Steps 2 to 7 each show their own key and move on with Next. Along the way one HP
            // upgrade step is bought and item 1 is equipped on the Archer.
            for (int step = 2; step <= 7; step++)
            {
                Assert.Equal("S1_T" + step, Key("Tutorial/Text"));
                play.Run("click Next", "wait 1");
            }
            Assert.Equal(1, Step(TrapsUpgrades.PlusHeroHPPercent));
            Assert.Equal(new[] { 1 }, Items.equippedItems[HeroName.Archer]);
            play.Run("click Confirm", "wait 1", "click Confirm", "wait 1");
            Assert.Null(Play.Find("Tutorial"));
            // After the last two confirms and a restart, entering again shows no tutorial, so its
            // end was saved.
            play.Restart();
            Enter(play);
            Assert.Null(Play.Find("Tutorial"));
            NoErrors();
        }
    }

    [Fact]
    public void TheHeroTutorialPointsAtAnEmptySlotOnce()
    {
        // With WindowInventoryHeroTutor=3 the hero tutorial shows S2_T1. Next opens the hero shop,
        // and after a restart the tutorial no longer shows.
        using (var play = Open("WindowInventoryHeroTutor=3"))
        {
            Assert.Equal("S2_T1", Key("Tutorial/Text"));
            play.Run("click Next", "wait 1");
            Assert.NotNull(Play.Find("WindowHeroShop"));
            play.Restart();
            Enter(play);
            Assert.Null(Play.Find("Tutorial"));
            NoErrors();
        }
    }

    [Fact]
    public void TheMoneyShopAddsStarsOnlyWhenTheStoreAnswersPaid()
    {
        using (var play = Open("goldCount=100"))
        {
            // Without a paid answer from the store the 150 pack adds nothing, and its loading mark
            // is cleared.
            play.Run("click btnAddGold", "click 150", "wait 1");
            Assert.Equal(100, Gold);
            Assert.Null(Play.Find("150/loading"));
            play.Run("click FreeStars");
            Assert.NotNull(Play.Find("FreeShop"));
            Assert.Null(Play.Find("GoldShop"));
            play.Run("click BuyStars");
            // Once GoogleIAB answers paid, the first 400 pack takes 100 to 700 and sets
            // FirstBuyEnable and ChartboostEnable. The pack then reads "300+100", and a second buy
            // adds 400, reaching 1100.
            GoogleIAB.TestAnswerPaid(true);
            play.Run("click 400", "wait 1");
            Assert.Equal(700, Gold);
            Assert.True(RuntimeGDK.runtime.FirstBuyEnable);
            Assert.Equal(1, RuntimeGDK.runtime.ChartboostEnable);
            Assert.Null(Play.Find("150/ads"));
            Assert.Equal("300+100", Text("400/stars"));
            play.Run("click 400", "wait 1", "click Exit", "wait 1");
            Assert.Equal(1100, Gold);
            Assert.Null(Play.Find("WindowMoneyShop"));
            NoErrors();
        }
    }

    [Fact]
    public void TheHeaderOpensTheMoneyShopAndOptionsAndGoesBackToTheMap()
    {
        // The header reaches the money shop and the options. Two backs close them and return to
        // the map, and BtnBackInv does the same from the inventory.
        using (var play = Open())
        {
            play.Run("click btnAddGold", "wait 1");
            Assert.NotNull(Play.Find("WindowMoneyShop"));
            play.Run("click BtnOptions", "wait 1");
            Assert.NotNull(Play.Find("WindowOptions"));
            play.Run("back", "wait 1", "back", "wait 2");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            Enter(play);
            play.Run("click BtnBackInv", "wait 2");
            Assert.Equal("LevelSelect", Application.loadedLevelName);
            NoErrors();
        }
    }

    [Fact]
    public void ARestartKeepsHeroesItemsEquipmentUpgradesAndGold()
    {
        using (var play = Open("goldCount=2000"))
        {
            // Barbarian 400, attack items at 150 and 100, and one upgrade step at 100: 2000 − 750
            // leaves 1250, which must survive the restart.
            play.Run("click Hero2/border", "wait 1", "click Barbarian/Buy", "wait 1");
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click CatAttack", "wait 1", "click 001/Buy/bg", "click 000/Buy/bg");
            play.Run("click 01_btnInfoType_Heroes", "wait 1", "click 000/btn", "click BtnEquip/bg");
            play.Run("click 04_btnInfoType_Upgrades", "wait 1", "tap UpgradeBuy", "wait 1");
            play.Restart();
            Enter(play);
            Assert.Equal(HeroName.Barbarian, Slots[1]);
            Assert.Equal(new[] { 4 }, Items.equippedItems[HeroName.Barbarian]);
            Assert.Equal(new[] { 1 }, Items.buyedItems);
            Assert.Equal(1, Step(TrapsUpgrades.PlusHeroHPPercent));
            Assert.Equal(2000 - 400 - 150 - 100 - 100, Gold);
            NoErrors();
        }
    }

    [Fact]
    public void TheRatePromptShowsAtIndexThreeAndEachAnswerSetsTheIndex()
    {
        using (var play = Open())
        {
            foreach (string answer in new[] { "Rate", "Never", "Later" })
            {
                // Each answer starts with RateIndex at 3 and a fresh entry, which shows the
                // prompt. Later sets the index to 0, while Rate and Never set it to -1. Only Rate
                // opens a URL, so exactly one URL is recorded.
                RuntimeGDK.runtime.RateIndex = 3;
                play.Run("back", "wait 2");
                Enter(play);
                play.Run("click " + answer, "wait 1");
                Assert.Null(Play.Find("RateWindow"));
                Assert.Equal(answer == "Later" ? 0 : -1, RuntimeGDK.runtime.RateIndex);
            }
            Assert.Single(Application.OpenedURLs);
            NoErrors();
        }
    }

    [Fact]
    public void PricesComeFromTheCatalogueTheSellShareAndItsUpgrade()
    {
        using (Open())
        {
            Item armour = Items.GetItemByID(2);
            // Item 2 buys at 120 and sells at half that, 60.
            Assert.Equal(120, armour.CurBuyPrice);
            Assert.Equal(60, armour.CurSellPrice);
            // One step of the sell upgrade raises 60 to 72, a fifth more.
            GlobalDataKeeper.boughtUpgrades.Add((int)TrapsUpgrades.PlusGoldPercentOnSell);
            GlobalDataKeeper.boughtUpgradesSteps.Add(1);
            Assert.Equal(72, armour.CurSellPrice);
        }
    }

    [Fact]
    public void OnlyItemsForTheSelectedHeroEquipAndEachTypeHoldsOne()
    {
        using (var play = Open("goldCount=2000"))
        {
            // Buys shop cells 000, 003 and 004 and the first potion; the bag then lists 1, 5, 51
            // and 4.
            play.Run("click 02_btnInfoType_Shop", "wait 1", "click 000/Buy/bg", "click 003/Buy/bg", "click 004/Buy/bg");
            play.Run("click 03_btnInfoType_Potions", "wait 1", "click 000/Buy/bg", "click 01_btnInfoType_Heroes", "wait 1");
            Assert.Equal(new[] { 1, 5, 51, 4 }, Listed("BagGrid"));
            // Cells 002 and 003 hold items 51 and 4. The Archer can equip neither, so no equip
            // button shows.
            play.Run("click 002/btn");
            Assert.Null(Play.Find("BtnEquip"));
            play.Run("click 003/btn");
            Assert.Null(Play.Find("BtnEquip"));
            // With item 1 worn, cell 000 is item 5, which shows 12 attack as +7 over the worn
            // item's 5.
            play.Run("click 000/btn", "click BtnEquip/bg", "wait 1", "click 000/btn");
            Assert.Equal("12 ([00FF00]+7[-])", Text("ItemInfo/Stat"));
            // Equipping item 5 replaces item 1 in the attack slot. Item 1 returns to the bag, and
            // attack becomes 30 + 12 = 42.
            play.Run("click BtnEquip/bg", "wait 1");
            Assert.Equal(new[] { 5 }, Items.equippedItems[HeroName.Archer]);
            Assert.Contains(1, Items.buyedItems);
            Assert.Equal("42", Text("Stats/Attack"));
            NoErrors();
        }
    }
}
