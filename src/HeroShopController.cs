/*
 * Shop scene controller built on MenuController. It opens its one window at start and routes its
 * buttons: gold and options open prefab windows through GameMenuController, and back flags the
 * return as from a level before loading the map.
 */
using UnityEngine;

public class HeroShopController :  MenuController
{
    public enum ShopWindows
    {
        Inventory
    }

    // Use this for initialization
    void Start()
    {
        OpenWindow((int)ShopWindows.Inventory);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void btnAddGold()
    {
        Transform t = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowMoneyShop);
        t.gameObject.SetActive(true);
    }

    void Options()
    {
        Transform t = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowOptions);
        t.gameObject.SetActive(true);
    }

    void BackToMenu()
    {
        RuntimeGDK.runtime.isFromLevel = true;
		RuntimeGDK.LoadMap();
    }
}
