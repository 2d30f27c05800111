/*
 * Drives the level map. In Start it sorts the child LevelButtons by level number, unlocks those up
 * to the level to play, and centers the scrolling panel on a button by adding a one-shot
 * SSSCenterOnChild to it. After a win, centering on that level's button starts a chain. Its stars
 * pop in one by one, the tweens are removed, and if a new level opened, that button plays its
 * opening animation while input stays off. ShowInfoMessage picks a map tutorial from the highest
 * opened level, and OnTutorClose counts closes of the tutorial window to show follow-up pages and
 * set the matching seen flags on RuntimeGDK.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LevelSelectWindow : BaseWindow
{
  /// <summary>
  /// Static handle to the live instance, set in Awake and cleared in OnDestroy; WindowThrough reads
  /// it and checks it for null first.
  /// </summary>
  public static LevelSelectWindow runtime;

  public TutorGUIWindow tutorial;

  public GameObject button;

  public UIPanel panelWithClip;

  public GameObject panelWithClipCollider;

  public GameObject footerButtons;

  public GameObject prefab_flagAnim;

  public GameObject[] UIObjects;

  [HideInInspector]
  public LevelButton selectedLevelButton;

  [HideInInspector]
  public List<LevelButton> lvlBtns;
  /// <summary>
  /// The centering component most recently added by centerOnObject; it is told to finish before
  /// another is added.
  /// </summary>
  private SSSCenterOnChild curCenterOnChild;

  /// <summary>
  /// Counts tutorial window closes since Start or ClearTutorialStep, so OnTutorClose can tell the
  /// first page of a two-page tutorial from the second.
  /// </summary>
  private int tutorialStep;

  public GameObject TutorMode;

  private void Awake()
  {
    runtime = this;

    if (SoundConstructor.runtime != null)
      SoundConstructor.runtime.SoundPlay("Menu_Music", true);

    // When returning from a level the map starts hidden.
    if (RuntimeGDK.runtime.isFromLevel)
      this.gameObject.SetActive(false);
  }

  private void OnTutorClose()
  {
    // Incremented before the switch, so the first close is step 1.
    this.tutorialStep += 1;

    // Tutorials 3, 13 and 18 open a second page on step 1 and set their seen flag on step 2;
    // tutorial 1 sets its flag only on step 1; tutorials 6, 9 and 24 set theirs on any close.
    switch (RuntimeGDK.currentTutorNum)
    {
      case 1:

        if (this.tutorialStep != 1)
          break;

        RuntimeGDK.runtime.MapTutor1 = true;

        break;
      case 3:

        if (this.tutorialStep == 1)
        {
          this.tutorial.ChangeHero(1);
          this.tutorial.ShowGUITutorWindow("M1_R3", null, TutorialLabelPosition.TopLeft, new Vector2(), true);
          break;
        }

        if (this.tutorialStep != 2)
          break;

        RuntimeGDK.runtime.MapTutor3 = true;

        break;
      case 6:

        RuntimeGDK.runtime.MapTutor6 = true;

        break;
      case 9:

        RuntimeGDK.runtime.MapTutor9 = true;

        break;
      case 13:

        if (this.tutorialStep == 1)
        {
          this.tutorial.ChangeHero(0);
          this.tutorial.ShowGUITutorWindow("M1_R7", null, TutorialLabelPosition.TopLeft, new Vector2(), true);
          break;
        }

        if (this.tutorialStep != 2)
          break;

        RuntimeGDK.runtime.MapTutor13 = true;

        break;
      case 18:

        if (this.tutorialStep == 1)
        {
          this.tutorial.ChangeHero(1);
          this.tutorial.ShowGUITutorWindow("M1_R9", null, TutorialLabelPosition.TopLeft, new Vector2(), true);
          break;
        }

        if (this.tutorialStep != 2)
          break;

        RuntimeGDK.runtime.MapTutor18 = true;

        break;
      case 24:

        RuntimeGDK.runtime.MapTutor24 = true;

        break;
    }
  }

  public void UiObjectsSetActive(bool isActive)
  {
    if (isActive)
    {
      // TutorMode is shown only when the first-session animation is not pending and level 1 lacks
      // either its OneLife or its Unique completion.
      if (!RuntimeGDK.runtime.isMustShowFirstSessionAnim)
      {
      if (!(RuntimeGDK.runtime.levels[1].getIsModeCompleted(LevelModeType.OneLife) && RuntimeGDK.runtime.levels[1].getIsModeCompleted(LevelModeType.Unique)))
        this.TutorMode.SetActive(true);
      }

    }
    else
    {
      // Hiding the map UI also hides any open tutorial window.
      this.tutorial.gameObject.SetActive(false);
      this.TutorMode.SetActive(false);

    }

    foreach (GameObject uiObject in LevelSelectWindow.runtime.UIObjects)
      uiObject.SetActive(isActive);
  }

  private void MoreGames()
  {
    AnimatedPreloader.LoadLevel("MoreGames");
  }

  private void OnApplicationPause(bool isPaused)
  {
    // Music stops while the app is paused and restarts when it resumes.
    if (!isPaused)
      SoundConstructor.runtime.SoundPlay("Menu_Music", true);
    else
      SoundConstructor.runtime.SoundStop("Menu_Music");
  }

  protected override void Start()
  {
    tutorialStep = 0;
    tutorial.OnTutorNext += new TutorialWindow.TutorNext(OnTutorClose);

    base.Start();
    // NGUI clipRange holds the clip center in x,y and its size in z,w, so the drag collider is
    // moved to the clip's vertical center and scaled to the clip's width and height.
    this.panelWithClipCollider.transform.localPosition = new Vector3(panelWithClipCollider.transform.localPosition.x, panelWithClip.clipRange.y, panelWithClipCollider.transform.localPosition.z);
    panelWithClipCollider.transform.localScale = new Vector3(panelWithClip.clipRange.z, panelWithClip.clipRange.w, panelWithClipCollider.transform.localScale.z);

    // Sorted ascending, so the last opened button in ShowInfoMessage's loop is the highest opened
    // level.
    lvlBtns = GetComponentsInChildren<LevelButton>().OrderBy(a => a.levelNum).ToList();

    foreach (LevelButton lvlBtn in lvlBtns)
    {
      // A button opens only if its number is at most the level to play and RuntimeGDK.levels has
      // an entry for it; with level to play 5, buttons 1 to 5 open and 6 gets the placeholder
      // label.
      if (lvlBtn.levelNum <= RuntimeGDK.runtime.levelToPlay.num && RuntimeGDK.runtime.levels.ContainsKey(lvlBtn.levelNum))
      {
        lvlBtn.isOpened = true;
        lvlBtn.stars = RuntimeGDK.runtime.levels[lvlBtn.levelNum].gainedStars;
      }
      else
      {
        lvlBtn.isOpened = false;
        lvlBtn.lbl_LevelNum.text = "#undef";
      }
    }

    // Footer buttons appear only after level 1 is completed in Normal mode.
    this.footerButtons.SetActive(RuntimeGDK.runtime.levels[1].getIsModeCompleted(LevelModeType.Normal));

    StartAnim();
  }

  public void ShowInfoMessage()
  {
    // num ends as the highest opened level number, or stays 2 when no button is open.
    int num = 2;

    foreach (LevelButton lvlBtn in this.lvlBtns)
    {
      if (lvlBtn.isOpened)
        num = lvlBtn.levelNum;
    }

    // Keyed on num minus one: with level 4 the highest opened, case 3 runs. Each case is skipped
    // once its MapTutor flag is set, and records currentTutorNum for OnTutorClose.
    switch (num - 1)
    {
      case 1:
        if (RuntimeGDK.runtime.MapTutor1)
          break;

        RuntimeGDK.currentTutorNum = 1;
        tutorial.ChangeHero(0);
        this.tutorial.ShowGUITutorWindow("M1_R1", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 3:

        if (RuntimeGDK.runtime.MapTutor3)
          break;

        RuntimeGDK.currentTutorNum = 3;
        tutorial.ChangeHero(0);
        this.tutorial.ShowGUITutorWindow("M1_R2", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 6:

        if (RuntimeGDK.runtime.MapTutor6)
          break;

        RuntimeGDK.currentTutorNum = 6;
        tutorial.ChangeHero(0);
        this.tutorial.ShowGUITutorWindow("M1_R4", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 9:

        if (RuntimeGDK.runtime.MapTutor9)
          break;

        RuntimeGDK.currentTutorNum = 9;
        tutorial.ChangeHero(1);
        this.tutorial.ShowGUITutorWindow("M1_R5", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 13:

        if (RuntimeGDK.runtime.MapTutor13)
          break;

        RuntimeGDK.currentTutorNum = 13;
        tutorial.ChangeHero(1);
        this.tutorial.ShowGUITutorWindow("M1_R6", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 18:

        if (RuntimeGDK.runtime.MapTutor18)
          break;

        RuntimeGDK.currentTutorNum = 18;
        tutorial.ChangeHero(0);
        this.tutorial.ShowGUITutorWindow("M1_R8", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
      case 24:

        if (RuntimeGDK.runtime.MapTutor24)
          break;

        RuntimeGDK.currentTutorNum = 24;
        tutorial.ChangeHero(0);
        this.tutorial.ShowGUITutorWindow("M1_R10", null, TutorialLabelPosition.TopLeft, new Vector2(), true);

        break;
    }
  }

  private void StartAnim()
  {
    // A pending star animation takes priority: the map centers on that level with a strong spring,
    // and the stars play when centering finishes.
    if (RuntimeGDK.runtime.isMustShowStarAnimation)
    {
      int levelNum = RuntimeGDK.runtime.showStarAnimationForLevelNum;
      LevelButton lvlBtn = this.lvlBtns.First(a => a.levelNum == levelNum);
      this.centerOnObject(lvlBtn.gameObject, 1000f, 0.1f).onFinished = new SpringPanel.OnFinished(this.handleCenterOnLevelButtonFinished);
    }
    else
      this.centerOnCurLevelButton(1f);
  }

  public void centerOnCurLevelButton(float springStrength = 1f)
  {
    LevelButton lvlBtn = null;

    // While a new level is pending, center on the level just won (one below the level to play) so
    // the star and unlock animations start there; only that path attaches the finish handler.
    if (RuntimeGDK.runtime.isNewLevelOpened)
      lvlBtn = this.lvlBtns.FirstOrDefault(a => a.levelNum == RuntimeGDK.runtime.levelToPlay.num - 1);
    else
      lvlBtn = this.lvlBtns.FirstOrDefault(a => a.levelNum == RuntimeGDK.runtime.levelToPlay.num);

    // Falls back to the lowest opened button; with none opened nothing is centered.
    if (lvlBtn == null)
      lvlBtn = this.lvlBtns.FirstOrDefault(a => a.isOpened);

    if (lvlBtn == null)
      return;

    if (RuntimeGDK.runtime.isNewLevelOpened)
      this.centerOnObject(lvlBtn.gameObject, springStrength, 0.1f).onFinished = new SpringPanel.OnFinished(this.handleCenterOnLevelButtonFinished);
    else
      this.centerOnObject(lvlBtn.gameObject, springStrength, 0.1f);
  }

  public void handleButtonLevelClicked(LevelButton btn)
  {
    if (!btn.isOpened)
      return;

    this.selectedLevelButton = btn;
    // The chosen level number is stored globally before the start-level window is opened.
    GlobalDataKeeper.currentLevelNum = btn.levelNum;

    Transform window = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowStartLevel);

    window.gameObject.SetActive(true);

  }

  public SSSCenterOnChild centerOnObject(GameObject obj, float springStrength = 5f, float treshold = 0.1f)
  {
    // The previous centering is asked to finish first; with a null obj this only stops it, which
    // is how OnDrag cancels centering.
    if (this.curCenterOnChild != null)
      this.curCenterOnChild.SendMessage("onSpringFinished", SendMessageOptions.DontRequireReceiver);

    if (obj == null)
      return null;

    // A new component is added on every call, each configured as one-shot.
    this.curCenterOnChild = obj.AddComponent<SSSCenterOnChild>();

    this.curCenterOnChild.oneShot = true;
    this.curCenterOnChild.springStrength = springStrength;
    this.curCenterOnChild.treshold_sss = treshold;
    this.curCenterOnChild.inited = true;

    return this.curCenterOnChild;
  }

  public void handleCenterOnLevelButtonFinished()
  {
    // Runs only while a star animation is pending; the flag is cleared below so a repeated finish
    // does nothing.
    if (!RuntimeGDK.runtime.isMustShowStarAnimation)
      return;

    // Input stays off until openingAnimFinished turns it back on, or starsAnimFinished when no
    // level was opened.
    Common.ToggleInput(false);
    int levelNum = RuntimeGDK.runtime.showStarAnimationForLevelNum;
    LevelButton lvlBtn = this.lvlBtns.First(a => a.levelNum == levelNum);

    // Each star grows from scale one to its original scale, captured before the star is zeroed.
    // Only the first tween is enabled, after a 0.2 s delay. Each finished tween sends Toggle to
    // the next star, and the last calls removeTweenScales, so three stars play as three 0.2 s
    // steps in sequence.
    for (int index = 0; index < lvlBtn.sprite_stars.Count; ++index)
    {
      TweenScale tweenScaleToSprite = this.addTweenScaleToSprite(lvlBtn.sprite_stars[index].gameObject);
      lvlBtn.sprite_stars[index].transform.localScale = Vector3.zero;
      tweenScaleToSprite.duration = 0.2f;

      if (index == 0)
        tweenScaleToSprite.delay = 0.2f;

      tweenScaleToSprite.method = UITweener.Method.EaseIn;

      if (index + 1 < lvlBtn.sprite_stars.Count)
      {
        tweenScaleToSprite.eventReceiver = lvlBtn.sprite_stars[index + 1].gameObject;
        tweenScaleToSprite.callWhenFinished = "Toggle";
      }
      else
      {
        tweenScaleToSprite.eventReceiver = this.gameObject;
        tweenScaleToSprite.callWhenFinished = "removeTweenScales";
      }

      tweenScaleToSprite.enabled = index == 0;
    }

    RuntimeGDK.runtime.isMustShowStarAnimation = false;
    this.ShowInfoMessage();
  }

  private TweenScale addTweenScaleToSprite(GameObject go)
  {
    TweenScale component = go.AddComponent<TweenScale>();
    component.from = Vector3.one;
    // to is read before the caller zeroes the star's scale, which keeps its normal size as the end
    // point.
    component.to = go.transform.localScale;
    return component;
  }

  public void removeTweenScales()
  {
    int levelNum = RuntimeGDK.runtime.showStarAnimationForLevelNum;
    LevelButton lvlBtn = this.lvlBtns.First(a => a.levelNum == levelNum);

    // Includes inactive children so every added TweenScale is destroyed once the chain ends.
    List<TweenScale> list = lvlBtn.gameObject.GetComponentsInChildren<TweenScale>(true).ToList();

    list.ForEach(a => UnityEngine.Object.Destroy(a));
    this.starsAnimFinished();
  }

  private void starsAnimFinished()
  {
    // With a new level pending, input stays off until openingAnimFinished; otherwise it is
    // restored here.
    if (RuntimeGDK.runtime.isNewLevelOpened)
      passedAnimFinished();
    else
      Common.ToggleInput(true);
  }

  private void OnEnable()
  {
    // Lets the screen dim according to the device's own setting while the map is shown.
    UnityEngine.Screen.sleepTimeout = SleepTimeout.SystemSetting;
  }

  public void passedAnimFinished()
  {
    // Centers on the newly opened level with a weak spring and a very small threshold while its
    // button plays the opening animation.
    LevelButton lvlBtn = this.lvlBtns.FirstOrDefault(a => a.levelNum == RuntimeGDK.runtime.levelToPlay.num);

    if (lvlBtn != null)
    {
      lvlBtn.playOpenAnim();

      this.centerOnObject(lvlBtn.gameObject, 0.5f, 0.0001f);
    }
  }

  public void openingAnimFinished()
  {
    Common.ToggleInput(true);
    RuntimeGDK.runtime.isNewLevelOpened = false;
  }

  private void OnDrag(Vector2 delta)
  {
    // Dragging cancels any automatic centering so the user's scroll is not pulled back.
    this.centerOnObject(null);
  }

  private void OnDestroy()
  {
    // Unsubscribes StartAnim from MenuController as this window is destroyed.
    if (MenuController.runtime != null)
      MenuController.runtime.OnTransitWindowClosed -= new MenuController.TransitWindowClosed(StartAnim);

    // Cleared so WindowThrough's null check sees the map as gone.
    runtime = null;
  }

  private void BtnInventoryClick(BaseButton btn)
  {
    AnimatedPreloader.LoadLevel("HeroShop");

    // Clearing the flag means centerOnCurLevelButton and starsAnimFinished no longer treat a level
    // as newly opened.
    RuntimeGDK.runtime.isNewLevelOpened = false;
  }

  public void BtnAchieveClick(BaseButton btn)
  {
    MenuController.runtime.OpenWindow(2, true);
  }

  public void ClearTutorialStep()
  {
    // Resets the count so the next tutorial close is step 1 again.
    tutorialStep = 0;
  }

  public enum Windows
  {
    LevelSelect,
    MainWindow,
  }
}
