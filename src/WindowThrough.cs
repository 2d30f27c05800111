/*
 * Runs a shared top bar. Its back button either leaves the inventory for menu window 0 and
 * re-centers the level map, or hides the map's UI and plays the main menu's appearing animation.
 * Update mirrors GlobalDataKeeper's gold into the label, and other buttons open the money shop or
 * options.
 */
using UnityEngine;

public class WindowThrough : BaseWindow
{
  public static WindowThrough runtime;

  public GameObject btn_Back;

  public UILabel lbl_gold;

  public GameObject Centr;

  public GameObject btnBack_normal;
  public GameObject btnBack_inventory;

  /// <summary>
  /// Starting at -1 makes the first Update write the label for any non-negative gold count.
  /// </summary>
  private int cached_goldAmount = -1;

  private void Awake()
  {
    runtime = this;
  }

  private void OnEnable()
  {
    // Set again on enable so the handle points at the bar activated last.
    runtime = this;
  }

  protected override void Start()
  {
    base.Start();
    // Centr is shown only once level 1 is completed in Normal mode.
    this.Centr.SetActive(RuntimeGDK.runtime.levels[1].getIsModeCompleted(LevelModeType.Normal));
  }

  public void BtnBackClick(BaseButton btn)
  {
    // From the inventory, an open popup is closed first, then window 0 opens and the map snaps to
    // the current level.
    if (WindowInventory.runtime != null && WindowInventory.runtime.gameObject.activeSelf)
    {
      if (WindowPopup.runtime != null && WindowPopup.runtime.gameObject.activeSelf)
        MenuController.runtime.CloseWindow(MenuController.runtime.popupWindow);

        MenuController.runtime.OpenWindow(0, true, true);
        LevelSelectWindow.runtime.centerOnCurLevelButton(1000f);
    }
    else
    {
      // Returns when the map is missing or hidden.
      if (LevelSelectWindow.runtime == null || !LevelSelectWindow.runtime.gameObject.activeSelf)
        return;

      LevelSelectWindow.runtime.UiObjectsSetActive(false);

        MainMenuWindow.runtime.gameObject.SetActive(true);
        MainMenuWindow.runtime.gameObject.GetComponent<MapAppearingAnim>().playAnim(true);

    }
  }

  private void Update()
  {
    // The label is rewritten only when the gold count changes.
    if (this.cached_goldAmount == GlobalDataKeeper.goldCount)
      return;

    this.lbl_gold.text = GlobalDataKeeper.goldCount.ToString();
    this.cached_goldAmount = GlobalDataKeeper.goldCount;
  }

  private void btnAddGold()
  {
    Transform window = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowMoneyShop);

    window.gameObject.SetActive(true);
  }

  private void BtnOptionsClick(BaseButton btn)
  {
    Transform window = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowOptions);

    window.gameObject.SetActive(true);

  }

  private void OnDestroy()
  {
    // Clears the handle only if it still points here, since another bar may have claimed it in
    // OnEnable.
    if (WindowThrough.runtime != this)
      return;

    WindowThrough.runtime = null;
  }
}
