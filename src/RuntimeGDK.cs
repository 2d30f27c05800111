/*
 * Keeps one persistent object that holds the player's progress and session flags across scene
 * loads, loading it from PlayerPrefs in Awake and writing it back on pause, quit and destroy.
 * Awake makes the first instance the static runtime and destroys any later copy, so the rest of
 * the game reads and writes this shared state through RuntimeGDK.runtime. Level progress lives in
 * a dictionary of LevelInfo built from the level prefab, and three level properties raise change
 * events. Upgrade queries combine prefab upgrade data with bought steps kept in GlobalDataKeeper.
 * Hero death, revival and Android reminder notifications are scheduled from here, and a debug
 * overlay on the level select scene can unlock, reset or reload the saved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class RuntimeGDK : MonoBehaviour
{
  /// <summary>
  /// Gates the whole OnGUI debug overlay; when false OnGUI returns at once.
  /// </summary>
  public static bool IsDebugView;
  public static RuntimeGDK runtime;
  public static string bundleVersion = "1.1.0";
  public bool isFromLevel;
  public bool isMustShowStarAnimation;
  public int showStarAnimationForLevelNum;
  public bool isNewLevelOpened;
  /// <summary>
  /// These static copies outlive a destroyed instance, so the debug reload in OnGUI can pass flags
  /// to the next instance, which Awake copies into the instance fields and then clears, except the
  /// level number.
  /// </summary>
  public static bool dbg_isFromLevel;
  public static bool dbg_isMustShowStarAnimation;
  public static int dbg_showStarAnimationForLevelNum;
  public static bool dbg_isNewLevelOpened;
  public LevelsInfoKeeper prefab_Levels;
  public UpgradesContainer upgrades_container;
  public List<MovingTurret> heroesPrefabs;
  public List<Inventory_HeroButton.State> heroSlotsStates;
  public List<HeroName> heroSlotsHeroes;
  public List<HeroState> heroDeadStates;
  public static int ShopCartboostCounter;
  public static int MapCartboostCounter;
  /// <summary>
  /// Acts as the default for Load when no value is stored, and is overwritten by the stored value
  /// otherwise.
  /// </summary>
  public static int bonus_inventory_id = 9;
  /// <summary>
  /// The -2 is only the value before Load runs; Load replaces it with the stored int, which is 0
  /// when the key is absent.
  /// </summary>
  public int ChartboostEnable = -2;
  public bool FirstBuyEnable;
  public float mapScale;
  public int RateIndex = -2;
  public static int currentTutorNum = 1;
  public static TimeSpan timer_forAction;
  public static DateTime time_lastActionGain;
  public static int current_day;
  /// <summary>
  /// Keyed by level number; filled by Load with only levels numbered below 100 from prefab_Levels.
  /// </summary>
  public Dictionary<int, LevelInfo> levels;
  private LevelInfo _lastPlayedLevel;
  private LevelInfo _levelToPlay;
  private LevelInfo _selectedLevel;
  [HideInInspector]
  public int ShopLevelNewMarker;
  [HideInInspector]
  public int PotionLevelNewMarker;
  private TutorialTypes _tutorialType;
  [HideInInspector]
  public bool isCanActiveWave = true;
  [HideInInspector]
  public bool isHeroesActive = true;
  [HideInInspector]
  public bool isGatesActive = true;
  [HideInInspector]
  public bool isGatesCanRepair = true;
  [HideInInspector]
  public bool isKapkanAvailable = true;
  [HideInInspector]
  public bool isSellTrapsActive = true;
  [HideInInspector]
  public bool isTrapsActive = true;
  [HideInInspector]
  public bool isGateBtnActive = true;
  public static bool IsPotionsFired;
  public bool isMustShowFirstSessionAnim;
  public bool MapTutor1;
  public bool MapTutor3;
  public bool MapTutor6;
  public bool MapTutor9;
  public bool MapTutor13;
  public bool MapTutor18;
  public bool MapTutor24;
  public int WindowInventoryHeroTutor = -2;
  private bool isShowingDebugGUI;
  private bool showingDebugGUI;
  public bool _isPaused;
  /// <summary>
  /// Ids of the day reminders scheduled by SendBackNotifications, kept so the next call can cancel
  /// them before scheduling again.
  /// </summary>
  private List<int> NotifList;

  public event Delegate_ValueChanged<LevelInfo> event_lastPlayedLevelChanged;

  public event Delegate_ValueChanged<LevelInfo> event_levelToPlayChanged;

  public event Delegate_ValueChanged<LevelInfo> event_selectedLevelChanged;

  public event HeroLevelDead OnHeroLevelDead;

  public event HeroLevelReanim OnHeroLevelReanim;

  public LevelInfo lastPlayedLevel
  {
    get
    {
      return this._lastPlayedLevel;
    }
    set
  {
      // The event fires only when the new value differs by != from the stored one, and it runs
      // before the field is assigned, so a listener that reads lastPlayedLevel sees the old level
      // and gets the new one only as the argument.
      if (this._lastPlayedLevel != value && this.event_lastPlayedLevelChanged != null)
      {
        this.event_lastPlayedLevelChanged(value);
      }
      this._lastPlayedLevel = value;
    }
  }

  public LevelInfo levelToPlay
  {
    get
    {
      return this._levelToPlay;
    }
    set
    {
      // Same order as lastPlayedLevel: listeners get the new level as argument while the property
      // still returns the old one.
      if (this._levelToPlay != value && this.event_levelToPlayChanged != null)
      {
        this.event_levelToPlayChanged(value);
      }
      this._levelToPlay = value;
    }
  }

  public LevelInfo selectedLevel
  {
    get
    {
      return this._selectedLevel;
    }
    set
    {
      // Same order as the other level properties: notify first, then store.
      if (this._selectedLevel != value && this.event_selectedLevelChanged != null)
      {
        this.event_selectedLevelChanged(value);
      }
      this._selectedLevel = value;
    }
  }

  public TutorialTypes tutorialType
  {
    get
    {
      return this._tutorialType;
    }
    set
    {
      this._tutorialType = value;
      // Each case sets the feature flags that in-game code reads; Level1 leaves isKapkanAvailable
      // as it was, while the other branches set it true.
      switch (this._tutorialType)
      {
        case TutorialTypes.Level1:
          this.isHeroesActive = false;
          this.isGatesActive = true;
          this.isGatesCanRepair = true;
          this.isSellTrapsActive = true;
          this.isTrapsActive = false;
          this.isGateBtnActive = true;
          break;
        case TutorialTypes.Level2:
          this.isHeroesActive = true;
          this.isGatesActive = true;
          this.isGatesCanRepair = true;
          this.isSellTrapsActive = true;
          this.isTrapsActive = true;
          this.isGateBtnActive = true;
          this.isKapkanAvailable = true;
          break;
        default:
          this.isHeroesActive = true;
          this.isGatesActive = true;
          this.isGatesCanRepair = true;
          this.isSellTrapsActive = true;
          this.isTrapsActive = true;
          this.isKapkanAvailable = true;
          this.isGateBtnActive = true;
          break;
      }
    }
  }

  public static void LoadHeroShop()
  {
    // The counter is static and not saved, so it counts only within one run: from 0, calls one to
    // five load normally and raise it to 5, and the sixth call takes the Cartboost path and starts
    // over at 0.
    if (RuntimeGDK.ShopCartboostCounter != 5)
    {
      ++RuntimeGDK.ShopCartboostCounter;
      AnimatedPreloader.LoadLevel("HeroShop");
    }
    else
    {
      RuntimeGDK.ShopCartboostCounter = 0;
      AnimatedPreloader.LoadLevelWithCartboost("HeroShop");
    }
  }

  public static void LoadMap()
  {
    // Same scheme as LoadHeroShop with a threshold of 10, so the eleventh call from 0 uses the
    // Cartboost loader.
    if (RuntimeGDK.MapCartboostCounter != 10)
    {
      ++RuntimeGDK.MapCartboostCounter;
      AnimatedPreloader.LoadLevel("LevelSelect");
    }
    else
    {
      RuntimeGDK.MapCartboostCounter = 0;
      AnimatedPreloader.LoadLevelWithCartboost("LevelSelect");
    }
  }
  private void Awake()
  {
    // A later copy, such as one placed in a reloaded scene, removes itself at once so only the
    // first instance stays as runtime.
    if (RuntimeGDK.runtime != null)
    {
      UnityEngine.Object.DestroyImmediate(gameObject);
      return;
      
    }

    // The hero states must exist before Load, which calls Load on each of them.
    this.heroDeadStates = new List<HeroState>() 
    { 
      new HeroState(HeroName.Archer), 
      new HeroState(HeroName.Mage), 
      new HeroState(HeroName.Knight), 
      new HeroState(HeroName.Barbarian) };
    RuntimeGDK.runtime = this;
    UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    // Load runs before the debug flags are copied, so those flags override nothing that Load sets.
    this.Load();
    this.isFromLevel = RuntimeGDK.dbg_isFromLevel;
    this.isMustShowStarAnimation = RuntimeGDK.dbg_isMustShowStarAnimation;
    this.showStarAnimationForLevelNum = RuntimeGDK.dbg_showStarAnimationForLevelNum;
    this.isNewLevelOpened = RuntimeGDK.dbg_isNewLevelOpened;
    RuntimeGDK.dbg_isFromLevel = false;
    RuntimeGDK.dbg_isMustShowStarAnimation = false;
    RuntimeGDK.dbg_isNewLevelOpened = false;
    GameApi.InitializeApiIds();
    GameApi.InitializeFlurry();
    GameApi.InitializeTabjoy();
    GameApi.InitializeChartBoost();
    this.NotifList = new List<int>();
  }

  public void Load()
  {
    List<LevelModeType> enumValues = Common.getEnumValues<LevelModeType>();
    this.levels = new Dictionary<int, LevelInfo>();
    // Null prefab entries are skipped and numbers of 100 or more are left out; sorting gives an
    // ascending insert order, and the ContainsKey check below keeps only the first entry for a
    // duplicated number.
    List<int> levelNums = this.prefab_Levels.levels.Where(a => a != null).Select(a => a.levelNum).Where(num => num < 100).ToList();
    levelNums.Sort();
    foreach (int num in levelNums)
    {
      LevelInfo levelInfo = new LevelInfo();
      levelInfo.num = num;
      levelInfo.gainedStars = PlayerPrefs.GetInt(string.Format("Level_{0}_stars", num), 0);
      foreach (LevelModeType mode in enumValues)
      {
        if (PlayerPrefs.GetInt(string.Format("Level_{0}_mode_{1}", num, mode.ToString()), 0) == 1)
          levelInfo.setIsModeCompleted(mode, true);
        if (PlayerPrefs.GetInt(string.Format("Level_{0}_mode_{1}_firstItemGained", levelInfo.num, mode.ToString()), 0) == 1)
          levelInfo.setIsFirstItemRewardGained(mode, true);
        levelInfo.setGainedGold(mode, PlayerPrefs.GetInt(string.Format("Level_{0}_mode_{1}_gainedGold", levelInfo.num, mode.ToString()), 0));
      }
      if (!this.levels.ContainsKey(levelInfo.num))
        this.levels.Add(levelInfo.num, levelInfo);
    }
    int lastPlayedNum = PlayerPrefs.GetInt("lastPlayedLevel", 1);
    // A stored number that no longer matches a level falls back to the lowest level number; with
    // no levels at all the property stays unset.
    if (this.levels.ContainsKey(lastPlayedNum))
      this.lastPlayedLevel = this.levels[lastPlayedNum];
    else if (this.levels.Keys.Count > 0)
      this.lastPlayedLevel = this.levels[this.levels.Keys.Min()];
    int levelToPlayNum = PlayerPrefs.GetInt("levelToPlay", 1);
    if (this.levels.ContainsKey(levelToPlayNum))
      this.levelToPlay = this.levels[levelToPlayNum];
    else if (this.levels.Keys.Count > 0)
      this.levelToPlay = this.levels[this.levels.Keys.Min()];
    // Assigned through the property after levelToPlay, so selectedLevel starts equal to the level
    // to play and raises its own change event.
    this.selectedLevel = this.levelToPlay;
    this.heroSlotsStates = new List<Inventory_HeroButton.State>();
    for (int index = 0; index < 4; ++index)
    {
      Inventory_HeroButton.State state = (Inventory_HeroButton.State) PlayerPrefs.GetInt(string.Format("hero_slot_state_{0}", index), 0);
      this.heroSlotsStates.Add(state);
    }
    // Slot 0 is always treated as bought whatever was stored, and any stored locked slot is turned
    // into unlocked below.
    this.heroSlotsStates[0] = Inventory_HeroButton.State.buyed;
    for (int index = 0; index < 4; ++index)
    {
      if (this.heroSlotsStates[index] == Inventory_HeroButton.State.locked)
        this.heroSlotsStates[index] = Inventory_HeroButton.State.unlocked;
    }
    this.heroSlotsHeroes = new List<HeroName>();
    for (int index = 0; index < 4; ++index)
    {
      HeroName heroName = (HeroName) PlayerPrefs.GetInt(string.Format("hero_slot_hero_{0}", index), 0);
      this.heroSlotsHeroes.Add(heroName);
    }
    // Slot 0 always holds the Archer, overriding the stored hero.
    this.heroSlotsHeroes[0] = HeroName.Archer;
    this.isMustShowFirstSessionAnim = PlayerPrefs.GetInt("isMustShowFirstSessionAnim", 1) == 1;
    this.mapScale = PlayerPrefs.GetFloat("mapScale", 1f);
    foreach (HeroState heroDeadState in this.heroDeadStates)
      heroDeadState.Load();
    this.ShopLevelNewMarker = PlayerPrefs.GetInt("ShopLevelNewMarker");
    this.PotionLevelNewMarker = PlayerPrefs.GetInt("PotionLevelNewMarker");
    // A stored version that differs from bundleVersion resets RateIndex to 0; Save writes the
    // current version, so the reset happens once per version change.
    if (PlayerPrefs.GetString("BundleVersion") != RuntimeGDK.bundleVersion)
      this.RateIndex = 0;
    else
      this.RateIndex = PlayerPrefs.GetInt("RateIndex");
    this.ChartboostEnable = PlayerPrefs.GetInt("ChartboostEnable");
    this.FirstBuyEnable = PlayerPrefsX.GetBool("FirstBuyEnable");
    this.WindowInventoryHeroTutor = PlayerPrefs.GetInt("WindowInventoryHeroTutor");
    // The stored string is parsed back with DateTime.Parse; with nothing stored the time defaults
    // to one day before now.
    RuntimeGDK.time_lastActionGain = System.DateTime.Parse(PlayerPrefs.GetString("time_lastActionGain", System.DateTime.Now.AddDays(-1.0).ToString()));
    RuntimeGDK.current_day = PlayerPrefs.GetInt("current_day", RuntimeGDK.current_day);
    RuntimeGDK.bonus_inventory_id = PlayerPrefs.GetInt("bonus_inventory_id", RuntimeGDK.bonus_inventory_id);
    this.MapTutor1 = PlayerPrefsX.GetBool("MapTutor1");
    this.MapTutor3 = PlayerPrefsX.GetBool("MapTutor3");
    this.MapTutor6 = PlayerPrefsX.GetBool("MapTutor6");
    this.MapTutor9 = PlayerPrefsX.GetBool("MapTutor9");
    this.MapTutor13 = PlayerPrefsX.GetBool("MapTutor13");
    this.MapTutor18 = PlayerPrefsX.GetBool("MapTutor18");
    this.MapTutor24 = PlayerPrefsX.GetBool("MapTutor24");
    RuntimeGDK.currentTutorNum = PlayerPrefs.GetInt("currentTutorNum", RuntimeGDK.currentTutorNum);
  }

  /// <summary>
  /// Writes every field that Load reads plus the current language, then flushes with
  /// PlayerPrefs.Save; lastPlayedLevel and levelToPlay must be set, since their num is read without
  /// a null check.
  /// </summary>
  public void Save()
  {
    List<LevelModeType> enumValues = Common.getEnumValues<LevelModeType>();
    foreach (LevelInfo levelInfo in this.levels.Values)
    {
      PlayerPrefs.SetInt(string.Format("Level_{0}_stars", levelInfo.num), levelInfo.gainedStars);
      foreach (LevelModeType mode in enumValues)
      {
        // Both outcomes are written as 1 or 0 so a cleared flag overwrites an earlier 1.
        if (levelInfo.getIsModeCompleted(mode))
          PlayerPrefs.SetInt(string.Format("Level_{0}_mode_{1}", levelInfo.num, mode.ToString()), 1);
        else
          PlayerPrefs.SetInt(string.Format("Level_{0}_mode_{1}", levelInfo.num, mode.ToString()), 0);
        if (levelInfo.getIsFirstItemRewardGained(mode))
          PlayerPrefs.SetInt(string.Format("Level_{0}_mode_{1}_firstItemGained", levelInfo.num, mode.ToString()), 1);
        else
          PlayerPrefs.SetInt(string.Format("Level_{0}_mode_{1}_firstItemGained", levelInfo.num, mode.ToString()), 0);
        PlayerPrefs.SetInt(string.Format("Level_{0}_mode_{1}_gainedGold", levelInfo.num, mode.ToString()), levelInfo.getGainedGold(mode));
      }
    }
    PlayerPrefs.SetInt("currentTutorNum", RuntimeGDK.currentTutorNum);
    PlayerPrefs.SetInt("lastPlayedLevel", this.lastPlayedLevel.num);
    PlayerPrefs.SetInt("levelToPlay", this.levelToPlay.num);
    PlayerPrefs.SetInt("ShopLevelNewMarker", this.ShopLevelNewMarker);
    PlayerPrefs.SetInt("PotionLevelNewMarker", this.PotionLevelNewMarker);
    for (int index = 0; index < this.heroSlotsStates.Count; ++index)
      PlayerPrefs.SetInt(string.Format("hero_slot_state_{0}", index), (int) this.heroSlotsStates[index]);
    for (int index = 0; index < this.heroSlotsHeroes.Count; ++index)
      PlayerPrefs.SetInt(string.Format("hero_slot_hero_{0}", index), (int) this.heroSlotsHeroes[index]);
    PlayerPrefs.SetFloat("mapScale", this.mapScale);
    foreach (HeroState heroDeadState in this.heroDeadStates)
      heroDeadState.Save();
    PlayerPrefs.SetString("GameLanguage", Localization.instance.currentLanguage);
    PlayerPrefs.SetInt("RateIndex", this.RateIndex);
    PlayerPrefs.SetString("BundleVersion", RuntimeGDK.bundleVersion);
    PlayerPrefs.SetInt("ChartboostEnable", this.ChartboostEnable);
    PlayerPrefsX.SetBool("FirstBuyEnable", this.FirstBuyEnable);
    PlayerPrefs.SetInt("WindowInventoryHeroTutor", this.WindowInventoryHeroTutor);
    PlayerPrefs.SetString("time_lastActionGain", RuntimeGDK.time_lastActionGain.ToString());
    PlayerPrefs.SetInt("current_day", RuntimeGDK.current_day);
    PlayerPrefs.SetInt("bonus_inventory_id", RuntimeGDK.bonus_inventory_id);
    PlayerPrefsX.SetBool("MapTutor1", this.MapTutor1);
    PlayerPrefsX.SetBool("MapTutor3", this.MapTutor3);
    PlayerPrefsX.SetBool("MapTutor6", this.MapTutor6);
    PlayerPrefsX.SetBool("MapTutor9", this.MapTutor9);
    PlayerPrefsX.SetBool("MapTutor13", this.MapTutor13);
    PlayerPrefsX.SetBool("MapTutor18", this.MapTutor18);
    PlayerPrefsX.SetBool("MapTutor24", this.MapTutor24);
    PlayerPrefs.Save();
  }

  public bool openNextLevel()
  {
    // Example: levelToPlay 7 with a highest key of 30 moves to 8, saves and sets isNewLevelOpened;
    // at 30, or if 8 is not a key, it returns false and changes nothing.
    int maxLevelNum = RuntimeGDK.runtime.levels.Keys.Max();
    int nextLevelNum = this.levelToPlay.num;
    ++nextLevelNum;
    if (nextLevelNum > maxLevelNum || !this.levels.ContainsKey(nextLevelNum))
      return false;
    this.levelToPlay = this.levels[nextLevelNum];
    this.Save();
    this.isNewLevelOpened = true;
    return true;
  }

  public float GetUpgradeValue(TrapsUpgrades upgrade)
  {
    // Returns 0 both for an unknown upgrade type and for one not yet bought.
    Upgrade upgradeData = this.upgrades_container.upgrades.FirstOrDefault(a => a.type == upgrade);
    if (upgradeData == null)
      return 0.0f;
    // Writes the bought step into the shared Upgrade object from the container, so later readers
    // of upgradeData.step see it too.
    upgradeData.step = this.GetUpgradeStep(upgrade);
    if (upgradeData.step == 0)
      return 0.0f;
    // Steps count from 1, so step 2 reads valuesBySteps[1].
    return upgradeData.valuesBySteps[upgradeData.step - 1];
  }

  public int GetUpgradeStep(TrapsUpgrades upgrade)
  {
    // boughtUpgrades and boughtUpgradesSteps are parallel lists: the step for an upgrade sits at
    // the same index as its id, and an upgrade not in the list has step 0.
    int index = GlobalDataKeeper.boughtUpgrades.IndexOf((int) upgrade);
    if (index == -1)
      return 0;
    return GlobalDataKeeper.boughtUpgradesSteps[index];
  }

  public Upgrade GetUpgrade(TrapsUpgrades upgradeType)
  {
    // First throws when the container has no upgrade of this type, unlike GetUpgradeValue which
    // returns 0.
    Upgrade upgrade = this.upgrades_container.upgrades.First(a => a.type == upgradeType);
    upgrade.step = this.GetUpgradeStep(upgradeType);
    return upgrade;
  }

  public int GetUpgradePrice(TrapsUpgrades upgradeType)
  {
    Upgrade upgrade = this.GetUpgrade(upgradeType);
    // prices is indexed by the current step, giving the price of the next step: with three prices
    // and step 1 it returns prices[1], and at step 3 there is no next price so it returns -1.
    if (upgrade.prices.Count > upgrade.step)
      return upgrade.prices[upgrade.step];
    return -1;
  }

  public bool GetUpgradeIsFull(TrapsUpgrades upgradeType)
  {
    Upgrade upgrade = this.GetUpgrade(upgradeType);
    // Full means the bought step has reached the number of value steps.
    return upgrade.step == upgrade.valuesBySteps.Count;
  }

  private void OnDestroy()
  {
    // Only the live singleton in play mode saves here; a duplicate destroyed in Awake, or the old
    // instance cleared from runtime by the debug reload before its Destroy, returns without
    // saving.
    if (!Application.isPlaying || RuntimeGDK.runtime != this)
      return;
    this.Save();
    this.SendBackNotifications();
    RuntimeGDK.runtime = null;
  }

  private void OnGUI()
  {
    if (!RuntimeGDK.IsDebugView)
      return;
    if (Application.loadedLevelName != "LevelSelect")
      return;
    int rowCount = 9;
    // The font fits nine rows into 70 percent of the screen at two font heights per row, capped at
    // 35: a 480 pixel screen gives 480 × 0.7 / 9 / 2 + 0.5 ≈ 19, buttons 38 high; 1080 pixels
    // would give 42, so 35 is used.
    int fontSize = Mathf.Min((int) ((double) Screen.height * 0.7f / rowCount / 2.0 + 0.5), 35);
    int buttonHeight = fontSize * 2;
    // The shared skin is changed for these buttons and restored at the end so other GUI code keeps
    // its font.
    int savedFontSize = GUI.skin.button.fontSize;
    FontStyle savedFontStyle = GUI.skin.button.fontStyle;
    GUI.skin.button.fontSize = fontSize;
    GUI.skin.button.fontStyle = FontStyle.Bold;
    GUILayout.Space(Screen.height * 0.2f);
    // The top button shows frames per second from the smoothed frame time and toggles the rest of
    // the panel.
    if (GUILayout.Button((1.0 / Time.smoothDeltaTime).ToString("F2"), GUILayout.Height(buttonHeight / 2)))
      this.isShowingDebugGUI = !this.isShowingDebugGUI;
    bool mustReload = false;
    bool isFullReset = false;
    if (this.isShowingDebugGUI)
    {
      if (GUILayout.Button("Open all levels", GUILayout.Height(buttonHeight)))
      {
        // Both the stored key and the live property point at the highest level number, and every
        // level gets all three modes completed before saving.
        PlayerPrefs.SetInt("levelToPlay", RuntimeGDK.runtime.levels.Keys.Max());
        PlayerPrefs.SetInt("isMustShowFirstSessionAnim", 0);
        RuntimeGDK.runtime.levelToPlay = RuntimeGDK.runtime.levels[RuntimeGDK.runtime.levels.Keys.Max()];
        foreach (KeyValuePair<int, LevelInfo> level in RuntimeGDK.runtime.levels)
        {
          level.Value.setIsModeCompleted(LevelModeType.Normal, true);
          level.Value.setIsModeCompleted(LevelModeType.OneLife, true);
          level.Value.setIsModeCompleted(LevelModeType.Unique, true);
        }
        RuntimeGDK.runtime.Save();
        PlayerPrefs.Save();
        mustReload = true;
      }
      if (GUILayout.Button("Close all levels[ Restart need ]", GUILayout.Height(buttonHeight)))
      {
        this.resetCurrency();
        this.FirstBuyEnable = false;
        Localization.instance.currentLanguage = "English";
        PlayerPrefs.SetString("GameLanguage", "English");
        PlayerPrefs.SetInt("ChartboostEnable", 0);
        PlayerPrefsX.SetBool("WindowInventoryTutor", false);
        PlayerPrefs.GetInt("WindowInventoryHeroTutor", 0);
        PlayerPrefs.SetInt("isMustShowFirstSessionAnim", 1);
        PlayerPrefs.SetInt("isSecondModeComplete", 0);
        this.RateIndex = 0;
        PlayerPrefs.SetInt("RateIndex", this.RateIndex);
        PlayerPrefs.SetInt("ShopLevelNewMarker", 0);
        this.ShopLevelNewMarker = 0;
        PlayerPrefs.SetInt("PotionLevelNewMarker", 0);
        this.PotionLevelNewMarker = 0;
        PlayerPrefsX.SetBool("social_facebook", false);
        PlayerPrefsX.SetBool("social_like", false);
        PlayerPrefsX.SetBool("social_twitter", false);
        PlayerPrefsX.SetBool("social_post", false);
        PlayerPrefsX.SetBool("social_friends", false);
        RuntimeGDK.time_lastActionGain = System.DateTime.Now;
        RuntimeGDK.current_day = 0;
        GlobalDataKeeper.boughtHeroes.Clear();
        GlobalDataKeeper.boughtUpgrades.Clear();
        GlobalDataKeeper.boughtUpgradesSteps.Clear();
        GlobalDataKeeper.boughtHeroes.Add(HeroName.Archer);
        GlobalDataKeeper.dialogsCompletedLevelNumbers.Clear();
        RuntimeGDK.runtime.levelToPlay = RuntimeGDK.runtime.levels[RuntimeGDK.runtime.levels.Keys.Min()];
        foreach (KeyValuePair<int, LevelInfo> level in RuntimeGDK.runtime.levels)
        {
          level.Value.setIsModeCompleted(LevelModeType.Normal, false);
          level.Value.setIsModeCompleted(LevelModeType.OneLife, false);
          level.Value.setIsModeCompleted(LevelModeType.Unique, false);
          level.Value.setGainedGold(LevelModeType.Normal, 0);
          level.Value.setGainedGold(LevelModeType.OneLife, 0);
          level.Value.setGainedGold(LevelModeType.Unique, 0);
          level.Value.setIsFirstItemRewardGained(LevelModeType.Normal, false);
          level.Value.setIsFirstItemRewardGained(LevelModeType.OneLife, false);
          level.Value.setIsFirstItemRewardGained(LevelModeType.Unique, false);
          level.Value.gainedStars = 0;
        }
        for (int index = 0; index < 4; ++index)
        {
          RuntimeGDK.runtime.heroSlotsHeroes[index] = HeroName.None;
          RuntimeGDK.runtime.heroSlotsStates[index] = Inventory_HeroButton.State.locked;
        }
        mustReload = true;
        isFullReset = true;
        GlobalDataKeeper.isLoaded = false;
        GlobalDataKeeper.wasInited = false;
        // Tutorial keys are built from "Tutor" plus the enum name, one per listed tutorial level.
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level1, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level2, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level3, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level6, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level10, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level14, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level12, false);
        PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level8, false);
        PlayerPrefsX.SetBool("MapTutor1", false);
        PlayerPrefsX.SetBool("MapTutor3", false);
        PlayerPrefsX.SetBool("MapTutor6", false);
        PlayerPrefsX.SetBool("MapTutor9", false);
        PlayerPrefsX.SetBool("MapTutor13", false);
        PlayerPrefsX.SetBool("MapTutor18", false);
        PlayerPrefsX.SetBool("MapTutor24", false);
        PlayerPrefsX.SetBool("FirstBuyEnable", this.FirstBuyEnable);
        this.resetCurrency();
        ItemsKeeper.runtime.clearLists();
        PlayerPrefs.SetInt("default_items_was_added", 0);
        RuntimeGDK.runtime.Save();
        PlayerPrefs.Save();
        // Runs last, after Save, so every PlayerPrefs key, including those just written, is erased
        // before the first scene loads.
        PlayerPrefs.DeleteAll();
      }
      if (GUILayout.Button("Reset currency", GUILayout.Height(buttonHeight)))
      {
        this.resetCurrency();
        mustReload = true;
      }
      // Changes goldCount directly without a reload.
      if (GUILayout.Button("Add 10000 stars", GUILayout.Height(buttonHeight)))
        GlobalDataKeeper.goldCount += 10000;
      // Moving the last gain time back makes a day more appear to have passed since it.
      if (GUILayout.Button("+ one Day", GUILayout.Height(buttonHeight)))
        RuntimeGDK.time_lastActionGain = RuntimeGDK.time_lastActionGain.AddDays(-1.0);
      if (GUILayout.Button("+ two Days", GUILayout.Height(buttonHeight)))
        RuntimeGDK.time_lastActionGain = RuntimeGDK.time_lastActionGain.AddDays(-2.0);
    }
    GUI.skin.button.fontSize = savedFontSize;
    GUI.skin.button.fontStyle = savedFontStyle;
    // Only the buttons that set mustReload rebuild the state; the rest act on the live objects.
    if (!mustReload)
      return;
    // Clearing runtime before Destroy makes OnDestroy skip its save, and the static dbg flag
    // reaches the fresh instance created by the reloaded scene.
    RuntimeGDK.dbg_isFromLevel = true;
    RuntimeGDK oldRuntime = RuntimeGDK.runtime;
    RuntimeGDK.runtime = null;
    UnityEngine.Object.Destroy(oldRuntime.gameObject);
    ItemsKeeper oldItemsKeeper = ItemsKeeper.runtime;
    ItemsKeeper.runtime = null;
    UnityEngine.Object.Destroy(oldItemsKeeper.gameObject);
    // A partial change reloads the current scene; a full reset clears the preloader target and
    // loads scene 0.
    if (!isFullReset)
    {
      Application.LoadLevel(Application.loadedLevel);
    }
    else
    {
      RuntimeGDK.dbg_isFromLevel = false;
      AnimatedPreloader.levelToload = string.Empty;
      Application.LoadLevel(0);
    }
    SoundConstructor.runtime.SetSoundVolume(0.5f);
    SoundConstructor.runtime.SetMusicVolume(0.5f);
  }

  private void resetCurrency()
  {
    GlobalDataKeeper.goldCount = 0;
  }

  private void OnApplicationPause(bool isPaused)
  {
    // Repeated pause callbacks while already paused are ignored so saving and rescheduling happen
    // once per pause.
    if (isPaused)
    {
      if (this._isPaused)
      {
        return;
      }
      this._isPaused = isPaused;
      Save();
      GlobalDataKeeper.Save();
      SendBackNotifications();
    } else
    {
      this._isPaused = isPaused;
      // On resume, ActionsController, if present, resynchronises its time-based data.
      if (ActionsController.runtime != null)
        ActionsController.runtime.SyncDataTime();
    }
  }

  private void OnApplicationQuit()
  {   
    Save();
    GlobalDataKeeper.Save();
    SendBackNotifications();
  }

  private void SendBackNotifications()
  {
    // Previously scheduled day reminders are cancelled by id before new ones are added;
    // SendReanimateHeroNatification then also cancels all notifications before scheduling
    // revivals.
    if (NotifList != null && NotifList.Count > 0)
    {
      EtceteraAndroid.cancelAllNotifications();
      foreach (int notif in NotifList)
      {
        EtceteraAndroid.cancelNotification(notif);
      }
    }
    SendReanimateHeroNatification();
    // The delay is now plus N days minus now, so about 86400 seconds for one day; reminders go out
    // at 1, 3, 7, 15 and 30 days and their ids are kept in NotifList.
    NotifList.Add(EtceteraAndroid.scheduleNotification((long)System.DateTime.Now.AddDays(1).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, SocialNetworkMessages.Day1, string.Empty, string.Empty, -1));
    NotifList.Add(EtceteraAndroid.scheduleNotification((long)System.DateTime.Now.AddDays(3).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, SocialNetworkMessages.Day3, string.Empty, string.Empty, -1));
    NotifList.Add(EtceteraAndroid.scheduleNotification((long)System.DateTime.Now.AddDays(7).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, SocialNetworkMessages.Day7, string.Empty, string.Empty, -1));
    NotifList.Add(EtceteraAndroid.scheduleNotification((long)System.DateTime.Now.AddDays(15).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, SocialNetworkMessages.Day15, string.Empty, string.Empty, -1));
    NotifList.Add(EtceteraAndroid.scheduleNotification((long)System.DateTime.Now.AddDays(30).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, SocialNetworkMessages.Day30, string.Empty, string.Empty, -1));
  }

  private void SendReanimateHeroNatification()
  {
    EtceteraAndroid.cancelAllNotifications();
    foreach (HeroState heroDeadState in this.heroDeadStates)
    {
      if (heroDeadState.isDead)
      {
        // The delay runs to the time of death plus minute_HeroReanimate minutes: a hero dead for
        // 10 minutes with a 30 minute revival gets about 1200 seconds.
        EtceteraAndroid.scheduleNotification((long) heroDeadState.DeadTime.AddMinutes(this.prefab_Levels.minute_HeroReanimate).Subtract(System.DateTime.Now).TotalSeconds, GameApi.GameName, string.Format("{0} {1}", SocialNetworkMessages.HeroName(heroDeadState.Hero.ToString()), SocialNetworkMessages.ReanimateMessage), string.Empty, string.Empty, -1);
      }
    }
  }

  public bool isHeroDead(string name)
  {
    HeroState heroState = this.GetHeroState(name);
    if (heroState != null)
      return heroState.isDead;
    // A name matching no hero state counts as dead.
    return true;
  }

  public void SendHeroLevelReanim(HeroName heroname)
  {
    // The handler is copied to a local before the null check and call.
    HeroLevelReanim onHeroLevelReanim = this.OnHeroLevelReanim;
    if (onHeroLevelReanim == null)
      return;
    onHeroLevelReanim(heroname);
  }

  public void SendHeroLevelDead(HeroName heroname)
  {
    HeroLevelDead onHeroLevelDead = this.OnHeroLevelDead;
    if (onHeroLevelDead == null)
      return;
    onHeroLevelDead(heroname);
  }

  public void HeroDead(string name)
  {
    // The name must match a hero, since the state is used without a null check; the death is saved
    // at once and then announced.
    HeroState heroState = this.GetHeroState(name);
    heroState.isDead = true;
    heroState.DeadTime = System.DateTime.Now;
    heroState.Save();
    this.SendHeroLevelDead(heroState.Hero);
  }

  public HeroState GetHeroState(HeroName heroName)
  {
    foreach (HeroState heroDeadState in this.heroDeadStates)
    {
      if (heroDeadState.Hero == heroName)
        return heroDeadState;
    }
    return null;
  }

  public HeroState GetHeroState(string heroName)
  {
    foreach (HeroState heroDeadState in this.heroDeadStates)
    {
      // Matches the enum's ToString exactly, so the name must equal the enum member name with the
      // same case.
      if (heroDeadState.Hero.ToString() == heroName)
        return heroDeadState;
    }
    return null;
  }

  public void ReanimateHero(HeroName heroName)
  {
    // Needs gold at least equal to the price: with price 50 and 40 gold it returns with nothing
    // changed.
    if ((long) this.prefab_Levels.price_HeroReanimate > (long) GlobalDataKeeper.goldCount)
      return;
    HeroState heroState = this.GetHeroState(heroName);
    if (heroState == null)
      return;
    GlobalDataKeeper.goldCount -= this.prefab_Levels.price_HeroReanimate;
    // The Flurry event records the current level number; revival and the reanimate event follow
    // after gold is taken.
    GameApi.FlurryLogEventWithParams("reanimate_hero", new Dictionary<string, string>()
    {
      {
        "level",
        RuntimeGDK.runtime.levelToPlay.num.ToString()
      }
    });
    heroState.Reanimate();
    this.SendHeroLevelReanim(heroName);
  }

  public delegate void HeroLevelDead(HeroName heroName);

  public delegate void HeroLevelReanim(HeroName heroName);
}
