/*
 * Runs the in-battle screen of a grid-based level. At start it moves the monster respawn markers
 * onto the GUI layer, and it opens and fills the trap, upgrade and gate menus for the cell the
 * player tapped. It also steps through the scripted tutorials. Buying a trap, reloading,
 * repairing, selling, choosing kick cells and repairing a gate all take two taps: ActivateApprove
 * parks approveBtn over the pressed button, then btnApproveClick acts on that button's name
 * against chosenCellForTrap or curGate. CloseTrapMenu is the common exit and clears the chosen
 * cell, gate and barricade. Pause, speed-up and wave start all work through Time.timeScale, and
 * WinGame or LooseGame end the level once, guarded by wasEnded, by loading a result window through
 * the name-keyed openWindows cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameWindow : BaseWindow
{
	public delegate void Loaded();
	/// <summary>
	/// Raised by Start after the respawns are placed and before the menus are hidden, and only when
	/// something has subscribed; being static, subscribers need no instance.
	/// </summary>
	public static event Loaded loaded;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other code reaches only the live window through
	/// it.
	/// </summary>
	public static GameWindow runtime;

	public UICamera GUICamera;

	/// <summary>
	/// Result windows made by LoadWindow, keyed by prefab name, so each prefab is instantiated once
	/// and then only reactivated.
	/// </summary>
	private Dictionary<string, Transform> openWindows = new Dictionary<string, Transform> ();
    /// <summary>
    /// Set by the first WinGame or LooseGame call; later calls then do nothing, so only one result
    /// window is ever opened per level.
    /// </summary>
    private bool wasEnded;
	public UILabel lives_lbl;
	public UILabel waves_lbl;
	public UILabel money_lbl;
	public UILabel levelName_lbl;
	public Animation DamageView;
	public BaseButton btn_pause;
	public UILabel visibleGroup_lbl;
	public UILabel visible_lbl;
	public GameObject platforms;

	public GameObject gatesEditorMenu;

	public GameObject approveBtn;
	public GameObject disabledTrapBtn;
	public Transform btnTrapTransform;
	
	/// <summary>
	/// Prefabs handed to LoadWindow; winWindow and looseWindow are instantiated when the level
	/// ends.
	/// </summary>
	public Transform looseWindow;
	public Transform winWindow;
	public Transform reanimWindow;
	public Transform trapMenu;
	public Transform trapUpgradeMenu;
	public Transform gateGameMenu;
	public Transform trapDesc;

	/// <summary>
	/// Gate whose game menu is open; while it is not null, Update refreshes that menu every frame.
	/// </summary>
	private Transform curGate;
	/// <summary>
	/// Cell the trap, upgrade or platform menu acts on; ShowTraps or ShowPlatforms sets it, and
	/// CloseTrapMenu clears it.
	/// </summary>
	public Cell chosenCellForTrap;

	public PauseViewer pauseViewer;

	// location of traps menu in screenspace
	private Vector3 posTrapMenuBase;
	/// <summary>
	/// True from ShowTrapsUpgradeMenu until HideTrapsMenu; TrapsWindowUpdate does nothing while it
	/// is false.
	/// </summary>
	private bool isTrapMenuOpen;

	public Transform reloadMarker;
	public NewMob newMobPanel;
	public GameObject btnNewMob;
	public NewStuffContainer newStuffContainer;
	public Dictionary<string, Info> newMobsInfo;
	public List<string> newMobs;
	public Dictionary<string, Info> newTrapsInfo;
	public List<string> newTraps;

	#region tutorial vars
	public TutorialWindow tutorial;
	/// <summary>
	/// Number of tutorial windows closed so far in this level; TutorialClosed raises it before
	/// picking the next window, and the approve and wave handlers compare it to know the current
	/// step.
	/// </summary>
	public int tutorialStep;

	#endregion

    /// <summary>
    /// Barricade that the turn buttons rotate, set through SetCurBarricade and cleared with the
    /// gate menu.
    /// </summary>
    Cell curBarricade;

    /// <summary>
    /// Moment Start ran for this level.
    /// </summary>
    public DateTime beginTime;
    /// <summary>
    /// Write-only: storing a barricade also opens the gates editor menu, whose turn buttons then
    /// rotate that barricade's source.
    /// </summary>
    public Cell SetCurBarricade 
    {
        set {
            curBarricade = value;
            gatesEditorMenu.SetActive(true);
        }
    }
    /// <summary>
    /// Unity calls OnEnable after Awake and before Start, so LoadLevel runs before Start walks the
    /// grid's enemy cells.
    /// </summary>
    private void OnEnable()
    {
        SpawnController.runtime.LoadLevel();
    }

    /// <summary>
    /// Gives back the system sleep timeout that Awake switched to never-sleep, and drops the static
    /// reference so no code reaches a destroyed window.
    /// </summary>
    void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        runtime = null;
    }

	/// <summary>
	/// Stores the running time scale in PauseWindow.cachedTimeScale before zeroing it, so the value
	/// from before the pause is kept; the device may sleep while the pause window is up.
	/// </summary>
	public void OpenOptions ()
	{
		PauseWindow.cachedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Transform win = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.PauseWindow );
		win.gameObject.SetActive(true);
	}

	void Awake() {
        // The screen stays awake for the whole battle until OnDestroy or a pause restores the
        // system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		runtime = this;
        // Waves may be started unless a tutorial branch in Start locks them again.
        RuntimeGDK.runtime.isCanActiveWave = true;
	}

	protected override void Start() {
		// Every level begins with tutorial step 0, so the first TutorialClosed call sees step 1.
		tutorialStep = 0;

        // to prevent mobs from flying flaps
        var curOpenedMonstersRespawn = new List<bool>();
        // Each respawn keeps its world position in targetPos, then goes to the spot where
        // GUICamera shows the same viewport point: world to viewport through the main camera,
        // viewport back to world through GUICamera, z flattened to 0. It is reparented under this
        // window at unit scale, and its active flag is saved before it is forced on.
        foreach (Vector2 pos in FillGrid.runtime.cellsInf.enemyCells) {
            var mr = FillGrid.runtime.grid.GetNodeAt((int)pos.x, (int)pos.y).nodeCell.monsterRespawn;
            mr.targetPos = mr.transform.position;
            var screenCoordinate = Camera.main.WorldToViewportPoint(mr.transform.position);
            screenCoordinate.z = 0;
            var toPos = runtime.GUICamera.camera.ViewportToWorldPoint(screenCoordinate);
            toPos.z = 0;
            mr.transform.position = toPos;
            mr.transform.parent = transform;
            mr.transform.localScale = Vector3.one;
            curOpenedMonstersRespawn.Add(mr.gameObject.activeSelf);
            mr.gameObject.SetActive(true);
        }

		// Every respawn is active while the base start runs; the loop below restores each saved
		// flag by index, which relies on enemyCells being walked in the same order both times.
		base.Start();

        var idx = 0;
        foreach (var pos in FillGrid.runtime.cellsInf.enemyCells) {
            var mr = FillGrid.runtime.grid.GetNodeAt((int)pos.x, (int)pos.y).nodeCell.monsterRespawn;
            mr.gameObject.SetActive(curOpenedMonstersRespawn[idx]);
            idx += 1;
        }

		// Invoking the event with no subscribers would throw, hence the null check.
		if( loaded != null )
			loaded();

		// Every menu starts hidden and is opened only by a tap on a cell, gate or button.
		platforms.SetActive( false );
		gatesEditorMenu.SetActive( false );
		trapMenu.gameObject.SetActive( false );
		trapUpgradeMenu.gameObject.SetActive( false );
		gateGameMenu.gameObject.SetActive( false );
		approveBtn.SetActive( false );
		trapDesc.gameObject.SetActive( false );
		btnNewMob.SetActive( false );
		HidePlatforms();

        // SendMessage with DontRequireReceiver runs SetLives, SetMoney and SetWaves on the level
        // controller if it has them, and raises no error if it does not.
        TempLevelController.runtime.SendMessage( "SetLives", SendMessageOptions.DontRequireReceiver );
        TempLevelController.runtime.SendMessage( "SetMoney", SendMessageOptions.DontRequireReceiver );
        TempLevelController.runtime.SendMessage( "SetWaves", SendMessageOptions.DontRequireReceiver );

        // The container prefab is loaded from Resources on each start; its trapsInfo and mobsInfo
        // lists back every trap description and the new-mob panel.
        newStuffContainer = ( Resources.Load("Prefabs/Containers/NewStuffContainer") as GameObject ).GetComponent<NewStuffContainer>();
        newMobsInfo = new Dictionary<string, Info>();
        newTrapsInfo = new Dictionary<string, Info>();

        // CheckNewTraps needs newTrapsInfo, which is created on the line above.
        CheckNewTraps();

		// Tutorial levels lock the wave start until a later step unlocks it, and point the first
		// window at fixed grid cells; level 1 also activates every cell group and hides the object
		// holding the third lock collider.
		if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1) {

			tutorial.ShowTutorWindow( "T1_R1", true, TutorialLabelPosition.CenterRigth );
			FillGrid.runtime.ActivateAllGroup();
            RuntimeGDK.runtime.isCanActiveWave = false;
            tutorial.LockColiders[2].transform.parent.parent.gameObject.SetActive(false);
		}

        if ( RuntimeGDK.runtime.tutorialType == TutorialTypes.Level2 ) {
            tutorial.ShowTutorWindow( "T2_R1", false, TutorialLabelPosition.TopCenter, true );
            RuntimeGDK.runtime.isCanActiveWave = false;
            tutorial.SetTarget( FillGrid.runtime.grid.GetNodeAt( 10, 10 ).nodeCell.transform );
		}

        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level3)
        {
            RuntimeGDK.runtime.isCanActiveWave = false;
            tutorial.ShowTutorWindow( "T3_R1", false, TutorialLabelPosition.BottomRigth, true );
            tutorial.SetTarget( FillGrid.runtime.grid.GetNodeAt( 11, 12 ).nodeCell.transform );
        }

        // Each time a tutorial window is closed, TutorialClosed runs and moves tutorialStep
        // forward.
        tutorial.OnTutorNext += TutorialClosed;

		// Respawns that were restored as inactive are now shown in their default view.
		ViewWaveOut ();

        beginTime = DateTime.Now;
        // The analytics event name joins the level number and mode with an underscore, so level 5
        // in Normal mode gives 5_Normal.
        GameApi.FlurryLogEvent(string.Format("{0}_{1}", GlobalDataKeeper.currentLevelNum.ToString(), Common.getLoadedLevelInfo().mode));
	}

    public void DamageViewActivateSimple()
    {
        // Both damage methods share one Animation, so a hit during any running damage clip is
        // ignored rather than restarting it.
        if (DamageView.isPlaying)
            return;

        // Lighter of the two clips; DamageViewActivateHard uses the other one with the same guard.
        DamageView.clip = DamageView.GetClip("DamageView2");
        DamageView.gameObject.SetActive(true);
        DamageView.Play();
    }

    public void DamageViewActivateHard()
    {
        if (DamageView.isPlaying)
            return;

        DamageView.clip = DamageView.GetClip("DamageView");
        DamageView.gameObject.SetActive(true);
        DamageView.Play();
    }

	#region tutorial

    /// <summary>
    /// tutorialStep is raised before the switch, so the first close after Start lands on step 1.
    /// Each level branch shows the next window for that step, and on its last step stores a
    /// PlayerPrefsX flag keyed Tutor plus the enum name, such as TutorLevel1. Steps without a
    /// branch, such as level 1 step 11, and tutorial types not listed only advance the counter.
    /// </summary>
    public void TutorialClosed()
    {
        tutorialStep++;
        switch (RuntimeGDK.runtime.tutorialType)
        {
            case TutorialTypes.Level1:
				#region tutorial level 1
				//
				// Текст №2 стрелка от lives
				if ( tutorialStep == 1 ) {
					tutorial.ShowTutorWindow ( "T1_R2", true, TutorialLabelPosition.BottomRigth, true );
					tutorial.SetTarget ( lives_lbl.transform, true );
				}
				// Текст №3 стрелка от cell
				if ( tutorialStep == 2 ) {
					tutorial.ShowTutorWindow ( "T1_R3", true, TutorialLabelPosition.BottomRigth, true );
					tutorial.SetTarget ( FillGrid.runtime.grid.GetNodeAt( 11, 18 ).nodeCell.transform );
				}
				// Текст №4 стрелки от monstr respawn
				if ( tutorialStep == 3 ) {
					tutorial.ShowTutorWindow ( "T1_R4", true, TutorialLabelPosition.TopLeft, true );
					tutorial.SetTarget ( SpawnController.runtime.NextWaveMonstrRespawnsByPointInd[0].transform, true, new Vector2 ( -80, 70 ) );
				}
				// Текст №5 стрелки от cell
				if ( tutorialStep == 4 ) {
					tutorial.ShowTutorWindow ( "T1_R5", true, TutorialLabelPosition.TopLeft, true );
					tutorial.SetTarget ( new Transform[] {
						FillGrid.runtime.grid.GetNodeAt ( 9, 14 ).nodeCell.transform,
						FillGrid.runtime.grid.GetNodeAt ( 6, 6 ).nodeCell.transform
					} );
				}
				// Текст №6 стрелки от waves
				if ( tutorialStep == 5 ) {
					tutorial.ShowTutorWindow ( "T1_R6", true, TutorialLabelPosition.BottomLeft, true );
					tutorial.SetTarget ( waves_lbl.transform, true, new Vector2 ( -80, -10 ) );
				}
				// Текст №7 стрелки от money
				if ( tutorialStep == 6 ) {
					tutorial.ShowTutorWindow ( "T1_R7", true, TutorialLabelPosition.BottomRigth, true );
					tutorial.SetTarget ( money_lbl.transform, true );
				}
				// Текст №8 стрелки от 2-х trap
				if ( tutorialStep == 7 ) {
					tutorial.ShowTutorWindow ( "T1_R8", false, TutorialLabelPosition.BottomRigth, true );
					Transform[] arrowsTransform = new Transform[] {
						FillGrid.runtime.grid.GetNodeAt ( 6, 13 ).nodeCell.transform,
						FillGrid.runtime.grid.GetNodeAt ( 4, 6 ).nodeCell.transform
					};
					tutorial.SetTarget ( arrowsTransform );
					// Traps become usable here; btnApproveClick moves past step 7 only after the
					// player places both pointed-at traps.
					RuntimeGDK.runtime.isTrapsActive = true;
				}
				// Текст №9 arrows on BtnArcher
				if ( tutorialStep == 8 ) {
					tutorial.ShowTutorWindow ( "T1_R9", true, TutorialLabelPosition.BottomRigth, true );
					tutorial.SetTarget ( GameObject.Find ("Archer").transform );
				}
				if ( tutorialStep == 9 ) {
					tutorial.ShowTutorWindow ( "T1_R10", false, TutorialLabelPosition.BottomRigth, false );
					var btnArcher = GameObject.Find ("Archer");
					// A finger runs from the Archer button to grid cell (10, 7); heroes and trap
					// selling are unlocked at this step.
					tutorial.FingerSetActive ( btnArcher.transform, false, FillGrid.runtime.cells[10, 7].transform, false );
					RuntimeGDK.runtime.isHeroesActive = true;
                    RuntimeGDK.runtime.isSellTrapsActive = true;
				}
				if ( tutorialStep == 10 ) {
                    // The wave start is unlocked here, and btnStartWaveClick calls tutorial.Next
                    // while the step is 10.
                    RuntimeGDK.runtime.isCanActiveWave = true;
					tutorial.FingerSetActive(false);
                    tutorial.ShowTutorWindow ( "T1_R11", false, TutorialLabelPosition.TopLeft, true, 1 );
					tutorial.SetTarget ( SpawnController.runtime.NextWaveMonstrRespawnsByPointInd[0].transform, true, new Vector2 ( -80, 70 ) );
				}

				// Текст 12
				if (tutorialStep == 12) {
					tutorial.ShowTutorWindow ( "T1_R13", false, TutorialLabelPosition.CenterRigth );
					var btnArcher = GameObject.Find ("Archer");
					tutorial.FingerSetActive ( FillGrid.runtime.grid.GetNodeAt ( 2, 4 ).nodeCell.transform, false, btnArcher.transform, false );
				}
				// Текст 13
				if (tutorialStep == 13) {
					tutorial.ShowTutorWindow ( "T1_R14", true, TutorialLabelPosition.CenterRigth );

					// Marks the level 1 tutorial as finished.
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level1, true);
				}
                #endregion
                break;
			case TutorialTypes.Level2:
				#region tutorial level 2
				// Текст №2 стрелки от cell и monster респаунов a так же белый прямоугольник от этих barricade
				if (tutorialStep == 1) {
					// Traps are switched off while the first level 2 windows show and cell groups
					// 0 to 2 are activated; step 3 turns them back on.
					RuntimeGDK.runtime.isTrapsActive = false;
                    FillGrid.runtime.ActivateGroup( 0 );
                    FillGrid.runtime.ActivateGroup( 1 );
                    FillGrid.runtime.ActivateGroup( 2 );
					tutorial.ShowTutorWindow ( "T2_R2", true, TutorialLabelPosition.TopLeft );
				}
				// Текст №3 стрелки от cell
				if (tutorialStep == 2) {
					tutorial.ShowTutorWindow ( "T2_R3", true, TutorialLabelPosition.TopLeft, true );
					tutorial.SetTarget ( FillGrid.runtime.grid.GetNodeAt ( 13, 3 ).nodeCell.transform );
				}
				// Текст №4 - стрелки от platform
				if (tutorialStep == 3) {
					RuntimeGDK.runtime.isTrapsActive = true;
					tutorial.ShowTutorWindow ( "T2_R4", false, TutorialLabelPosition.BottomRigth, true );
					tutorial.SetTarget ( FillGrid.runtime.grid.GetNodeAt ( 12, 7 ).nodeCell.transform );
				}
				// Текст №5 - стрелки от town
				if (tutorialStep == 4) {
					tutorial.ShowTutorWindow ( "T2_R5", true, TutorialLabelPosition.TopCenter, true );
					// Last level 2 step: waves may be started again.
					RuntimeGDK.runtime.isCanActiveWave = true;

					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level2, true);
				}
				#endregion
				break;

			case TutorialTypes.Level3:
				#region tutorial level 3
				
				// Текст 2
				if (tutorialStep == 1) {
					// Level 3 unlocks waves after the first close; its first step is passed by the
					// reload branch of btnApproveClick.
					RuntimeGDK.runtime.isCanActiveWave = true;
				}

				// Текст 3
				if (tutorialStep == 2) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level3, true);
				}
				#endregion
				break;
			
			case TutorialTypes.Level6:
				#region tutorial level 6
				
				// Текст 3
				if (tutorialStep == 1) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level6, true);
				}
				#endregion
				break;

			case TutorialTypes.Level10:
				#region tutorial level 10
				
				// Текст 1
				if (tutorialStep == 1) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level10, true);
				}
				#endregion
				break;

			case TutorialTypes.Level12:
				#region tutorial level 12
				
				// Текст 1
				if (tutorialStep == 1) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level12, true);
				}
				#endregion
				break;
			case TutorialTypes.Level14:
				#region tutorial level 14
				
				// Текст 1
				if (tutorialStep == 1) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level14, true);
				}
				#endregion
				break;
			case TutorialTypes.Level8:
				#region tutorial level 8
				
				// Текст 1
				if (tutorialStep == 1) {
					PlayerPrefsX.SetBool("Tutor" + TutorialTypes.Level8, true);
				}
				#endregion
				break;
            
            default: break;
        }
    }

    #endregion

    public void CheckNewTraps()
    {
         // Queues each trap of the current level whose name is not in GlobalDataKeeper.shownTraps.
         // The newTrapsInfo key check stops a name from being queued twice, whether it repeats in
         // curLevelTraps or was queued by an earlier call. Damage is cast to int, so 12.7 becomes
         // 12.
         for (int i = 0; i < TrapKeeper.runtime.curLevelTraps.Length; i++)
         {
             if (!GlobalDataKeeper.shownTraps.Contains(TrapKeeper.runtime.curLevelTraps[i].name) && !newTrapsInfo.ContainsKey(TrapKeeper.runtime.curLevelTraps[i].name))
             {
                 newTraps.Add(TrapKeeper.runtime.curLevelTraps[i].name);
                 Info curInfo = new Info();
                 curInfo.damage = (int)TrapKeeper.runtime.curLevelTraps[i].GetComponent<BaseTrap>().damage;
                 newTrapsInfo.Add(TrapKeeper.runtime.curLevelTraps[i].name, curInfo);
             }
         }
    }

	void confirmSell()
	{
		// Left button of the sell popup; sets time back to 1, which btnApproveClick had frozen
		// before opening the popup.
		TempLevelController.runtime.SellTrap( chosenCellForTrap );
		Time.timeScale = 1;
		CloseTrapMenu();
	}

	void rejectSell()
	{
		// Right button of the sell popup: only unfreezes time and closes the menus.
		Time.timeScale = 1;
		CloseTrapMenu();
	}

	// apply trap menu
	public void FillTraps()
	{
		// Fills the buttons of the open menu from the traps for chosenCellForTrap.trapType. When
		// the cell has no trap these are the platform trap buttons; when it has one they are the
		// upgrade buttons. Button i shows trap i, so the list may not be longer than the button
		// array, and surplus buttons are deactivated.
		if( chosenCellForTrap == null )	return;

		TrapKeeper trapKeeper = TrapKeeper.runtime;

		List<Transform> disabledTraps = trapKeeper.GetListOfTurret( chosenCellForTrap.trapType );
		List<Transform> listOfTrap = StuffContainer.runtime.getTrapsByType( chosenCellForTrap.trapType );

        // Second-stage types get no upgrade buttons at all; the else branch hides them too, so the
        // loop below starts from an empty upgrade row.
        if (chosenCellForTrap.trapType == TrapType.Kapkan1_0 || chosenCellForTrap.trapType == TrapType.Dynamite9_0 || chosenCellForTrap.trapType == TrapType.Kapkan1_1 || chosenCellForTrap.trapType == TrapType.Dynamite9_1 ) { // 2nd stage trap menu
            foreach( GameObject go in TrapsMenu.runtime.upgradeBtns )
                go.gameObject.SetActive(false);

            return;
        } else {
            foreach( GameObject go in TrapsMenu.runtime.upgradeBtns )
                go.gameObject.SetActive(false);
        }

		if( listOfTrap != null && listOfTrap.Count > 0)
		{
			int i = 0;
			for(; i < listOfTrap.Count; i++)
			{
				GameObject curBtn = null;
				// Buttons are reused from menu to menu, so each pass below resets activity,
				// background, price, lock and alpha for every shown button.
				if (chosenCellForTrap.trap == null){ // menu to set trap on platform
					curBtn = PlatformMenu.runtime.trapBtns[i];
                } else { // menu to upgrade trap
                    curBtn = TrapsMenu.runtime.upgradeBtns[i];
				}
				curBtn.SetActive(true);

				BtnTrap btnTrap = curBtn.GetComponent<BtnTrap>();
				btnTrap.SetBackGround( listOfTrap[i].name);

				BaseTrap tmpTrap = listOfTrap[i].GetComponent<BaseTrap>();
				float priceModifier = 1;
				btnTrap.price.text = ( (int)(tmpTrap.price * priceModifier) ).ToString();

				btnTrap.SetTrapForGameTransform( listOfTrap[i] );

                // Three upgrade pips: with upgradeStep 2, pips 0 and 1 get upgrades_plus_2 and pip
                // 2 gets upgrades_plus_1. A trap with no upgrade type hides the pip row and stops.
                for ( int uStepIndex = 0; uStepIndex < 3; uStepIndex++ ) {
                    if (tmpTrap.upgradeTrapType == TrapType.None) {
                        btnTrap.upgrades_steps[uStepIndex].transform.parent.gameObject.SetActive( false );
                        break;
                    }
					if( tmpTrap.upgradeStep > uStepIndex )
                        btnTrap.upgrades_steps[uStepIndex].spriteName = "upgrades_plus_2";
					else
                        btnTrap.upgrades_steps[uStepIndex].spriteName = "upgrades_plus_1";
				}
				// Traps in the list from GetListOfTurret are unlocked, except the one named
				// Kapkan_1, which stays locked; traps not in that list are locked too. isDesenable
				// true makes btnTrapClick show info instead of arming the purchase.
				if( disabledTraps != null && disabledTraps.Contains( listOfTrap[i] ) )
				{
                    if (listOfTrap[i].name != "Kapkan_1") {
                        curBtn.GetComponent<BtnTrap>().isDesenable = false;
                        btnTrap.SetButtonLock = false;
                    } else {
                        curBtn.GetComponent<BtnTrap>().isDesenable = true;
                        btnTrap.SetButtonLock = true;
                        
                    }
				}
				else
				{
					curBtn.GetComponent<BtnTrap>().isDesenable = true;
                    btnTrap.SetButtonLock = true;
				}
				// A trap dearer than Money, on an enabled button, is made unbuyable and dimmed to
				// half alpha; with 100 money a price of 120 is dimmed and a price of 100 is not.
				if( tmpTrap.price > TempLevelController.runtime.Money && curBtn.GetComponent<BaseButton>().enabled )
				{
					curBtn.GetComponent<BtnTrap>().isDesenable = true;
					curBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 0.5f;
				}
				else
				{
                    curBtn.transform.FindChild( "Background" ).GetComponent<UISprite>().alpha = 1f;
				}
			}
			// Continues from i equal to the trap count, hiding the leftover buttons of whichever
			// menu is in use.
			for(; i < ( chosenCellForTrap.trap == null ? PlatformMenu.runtime.trapBtns.Length : TrapsMenu.runtime.upgradeBtns.Length ); i++)
			{
				if (chosenCellForTrap.trap == null){ // menu to set trap on platform
					PlatformMenu.runtime.trapBtns[i].SetActive(false);
				} else { // menu to upgrade trap
					TrapsMenu.runtime.upgradeBtns[i].SetActive(false);
				}
			}
		}
		else
		{
			// With a null or empty trap list, every button of the menu in use is hidden.
			for(int i = 0; i < ( chosenCellForTrap.trap == null ? PlatformMenu.runtime.trapBtns.Length : TrapsMenu.runtime.upgradeBtns.Length ); i++)
			{
				if (chosenCellForTrap.trap == null){ // menu to set trap on platform
					PlatformMenu.runtime.trapBtns[i].SetActive(false);
				} else { // menu to upgrade trap
					TrapsMenu.runtime.upgradeBtns[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Editor platform panel: shows the cell's visible group and visibility flag on the labels.
	/// </summary>
	public void ShowPlatforms(Cell cell)
	{
		platforms.SetActive( true );
		chosenCellForTrap = cell;

		visibleGroup_lbl.text = chosenCellForTrap.visibleGroup.ToString();
		visible_lbl.text = chosenCellForTrap.isPlatformVisible.ToString();
	}

	public void HidePlatforms()
	{
		platforms.SetActive( false );
	}

	void btnSimplePlatformClick(BaseButton btn)
	{
		// A simple platform gives the cell type Base1_0 and a splash platform gives it Base9_0;
		// FillTraps then picks the trap list by that type.
		FillGrid.runtime.CreatePlatform( chosenCellForTrap, CellController.runtime.simplePlatformMaterial, true );
		chosenCellForTrap.trapType = TrapType.Base1_0;
		HidePlatforms();
	}

	void btnSplashPlatformClick (BaseButton btn)
	{
		FillGrid.runtime.CreatePlatform( chosenCellForTrap, CellController.runtime.splashPlatformMaterial, false);
		chosenCellForTrap.trapType = TrapType.Base9_0;
		HidePlatforms();
	}

	void btnDeletePlatformClick(BaseButton btn)
	{
		// Destroys the platform object, resets the type to None, and swaps the kick lists for
		// fresh empty ones before closing every menu.
		Destroy( chosenCellForTrap.trapPlatform );
		chosenCellForTrap.trapPlatform = null;
		chosenCellForTrap.trapType = TrapType.None;
		chosenCellForTrap.kickCells = new List<Cell>();
		chosenCellForTrap.kickTypes = new List<KickTypes>();
		CloseTrapMenu();
	}

	void btnInvisPlatformClick (BaseButton btn)
	{
		// Flips the visibility flag and writes the new value on the pressed button's label.
		chosenCellForTrap.isPlatformVisible = !chosenCellForTrap.isPlatformVisible;
		btn.GetComponentInChildren<UILabel> ().text = chosenCellForTrap.isPlatformVisible.ToString();
	}

	void OnSubmit ()
	{
		// int.Parse throws on text that is not a whole number, so the input must hold one.
		chosenCellForTrap.visibleGroup = int.Parse ( UIInput.current.text );
	}

	public void ShowTraps(Cell cell)
	{
		// Runs CloseTrapMenu first, which clears the last selection and approve state, so a new
		// cell never inherits the old cell's menu.
		CloseTrapMenu();

		// An empty cell with no platform type opens nothing unless the level controller reports
		// free space.
		if( cell.trap == null && cell.trapType == TrapType.None && !TempLevelController.runtime.isFreeSpace ) return;

		chosenCellForTrap = cell;

		// Same world to GUI conversion as in Start; the result is kept in posTrapMenuBase, which
		// ShowTrapsUpgradeMenu reads, so that method depends on ShowTraps having just run for the
		// cell.
		var screenCoordinate = Camera.main.WorldToViewportPoint(cell.transform.position);
		screenCoordinate = GUICamera.camera.ViewportToWorldPoint(screenCoordinate);
		screenCoordinate.z = 0;
		posTrapMenuBase = screenCoordinate;

		if( cell.trap != null ) // close to sell or restore
		{
			ShowTrapsUpgradeMenu( cell.trap.transform );
		}
		else // open to set trap
		{
			// Without a platform there is nothing to build on, so no trap menu opens.
			if (cell.trapPlatform == null)
				return;

			trapMenu.gameObject.SetActive ( true );

			trapMenu.position = screenCoordinate;

			this.FillTraps();
		}
	}

	public void ShowTrapsUpgradeMenu( Transform trap ) // trap -- the trap in cell
	{
		// Marks the menu open so TrapsWindowUpdate works, hides both menus, then shows the upgrade
		// menu at posTrapMenuBase while keeping its own z.
		isTrapMenuOpen = true;
		Vector3 pos = posTrapMenuBase;
		// deactivate all menus
		trapMenu.gameObject.SetActive( false );
		trapUpgradeMenu.gameObject.SetActive( false );
		TrapsMenu tm = TrapsMenu.runtime;
		BaseTrap bt = trap.GetComponent<BaseTrap>();
        // Traps whose upgrade type is one of the four second-stage types get a reduced menu.
        // Before activation it shows only the description. After activation it shows only the
        // reactivate button, priced with repairPrice when isLockActivated is set and with
        // reloadPrice otherwise.
        if ( bt.upgradeTrapType == TrapType.Kapkan1_0 || bt.upgradeTrapType == TrapType.Dynamite9_0 ||
             bt.upgradeTrapType == TrapType.Kapkan1_1 || bt.upgradeTrapType == TrapType.Dynamite9_1) // second stage kapkan/dynmite
        {
            if ( !bt.wasActivated ) // set second stage
            {
                trapUpgradeMenu.gameObject.SetActive( true );
                tm.reactivateBtn.SetActive(false);
                trapUpgradeMenu.position = new Vector3(pos.x, pos.y, trapUpgradeMenu.position.z);
                tm.repairBtn.SetActive( false );
                tm.chooseKickBtn.SetActive( false );
                tm.sellBtn.SetActive( false );
                foreach( GameObject go in tm.upgradeBtns )
                    go.SetActive(false);

                ViewTrapInfoByTrapTrfm( trap );
				return;
            } else { // reactivate
                trapUpgradeMenu.position = new Vector3(pos.x, pos.y, trapUpgradeMenu.position.z);
                trapUpgradeMenu.gameObject.SetActive( true );
                tm.reactivateBtn.transform.Find("Price").GetComponent<UILabel>().text = !bt.isLockActivated ? bt.reloadPrice.ToString() : bt.repairPrice.ToString();
                tm.reactivateBtn.SetActive( true );
                tm.repairBtn.SetActive( false );
                tm.chooseKickBtn.SetActive( false );
                tm.sellBtn.SetActive( false );
                foreach( GameObject go in tm.upgradeBtns )
                    go.SetActive(false);

                ViewTrapInfoByTrapTrfm( trap );
				TrapsWindowUpdate();
                return;
            }
        }
		

		trapUpgradeMenu.position = new Vector3(pos.x, pos.y, trapUpgradeMenu.position.z);
		trapUpgradeMenu.gameObject.SetActive( true );

		tm.reactivateBtn.SetActive( false );
		tm.repairBtn.SetActive( false );
		tm.chooseKickBtn.SetActive( false );

		// Prices are written first. Then reactivate shows only when the trap was activated, sell
		// only when selling is unlocked, repair only when the trap is broken, and kick choice only
		// when the trap has a KickTrap component.
		tm.reactivateBtn.transform.Find("Price").GetComponent<UILabel>().text = bt.reloadPrice.ToString();
		tm.repairBtn.transform.Find("Price").GetComponent<UILabel>().text = bt.repairPrice.ToString();
		tm.sellBtn.transform.Find("Price").GetComponent<UILabel>().text =
			      TempLevelController.runtime.GetSellPrice( bt ).ToString();

		if( bt.wasActivated )
			tm.reactivateBtn.SetActive( true );

		tm.sellBtn.SetActive( RuntimeGDK.runtime.isSellTrapsActive );

		if( bt.isBroken )
			tm.repairBtn.SetActive( true );

		if ( trap.GetComponent<KickTrap>() != null )
			tm.chooseKickBtn.SetActive( true );

		// TrapsWindowUpdate dims the visible buttons the player cannot afford, and FillTraps then
		// refreshes the upgrade buttons.
		ViewTrapInfoByTrapTrfm( trap );
		TrapsWindowUpdate();
        FillTraps();
	}

	public void HideTrapsMenu()
	{
		// Clearing the flag stops TrapsWindowUpdate from touching the hidden buttons.
		isTrapMenuOpen = false;
		trapMenu.gameObject.SetActive( false );
		trapUpgradeMenu.gameObject.SetActive( false );
	}

	public void OpenPlatformMenu( Cell cell )
	{
		Vector3 pos = Camera.main.WorldToViewportPoint( cell.transform.position );
		pos.z = 0;

		pos.x *= 1024;
		pos.y *= 768;

		// костыли
		Vector3 pos2 = pos;
		if ( pos.y < 307.2f )
			pos2.y = 307.2f;
		if ( pos.y > 307.2f + 307.2f )
			pos2.y = 307.2f + 307.2f;
		pos2.x = pos2.x - 512;
		pos2.x += pos.x > 716.8 ? -204.8f : 102.4f;
		pos2.y -= 384;
		pos2.z = 0;
	}

	public void ClosePlatformMenu()
	{
		// Closing the platform menu only hides the trap menus.
		HideTrapsMenu();
	}

	public void OpenGateEditorMenu( Transform newCurGate )
	{
	}

	public void CloseGateEditorMenu()
	{
	}

	public void OpenGateGameMenu( Transform newCurGate )
	{
		// Closes other menus, places the gate menu over the gate's cell in GUI space, and stores
		// curGate so Update keeps it fresh. The lock button's price badges are always hidden.
		CloseTrapMenu();
		var screenCoordinate = Camera.main.WorldToViewportPoint(newCurGate.GetComponent<BaseTrap>().curCell.transform.position);
				screenCoordinate = GUICamera.camera.ViewportToWorldPoint(screenCoordinate);
				screenCoordinate.z = 0;
 		gateGameMenu.position = new Vector3( screenCoordinate.x, screenCoordinate.y, gateGameMenu.position.z );
		gateGameMenu.gameObject.SetActive( true );
		GatesMenu gatesMenu = gateGameMenu.GetComponent<GatesMenu>();

		curGate = newCurGate;

		Gate gate = curGate.GetComponent<Gate>();

		gatesMenu.closePrice.gameObject.SetActive( false );
		gatesMenu.lockBtn.transform.FindChild("PriceBG").gameObject.SetActive( false );
		gatesMenu.lockBtn.transform.FindChild("MoneyImage").gameObject.SetActive( false );

		// A broken gate offers only repair, priced with reloadPrice. An intact gate offers repair
		// priced with curRepairPrice when it is below full HP, open when it is closed and gates
		// are active, and lock when it is open.
		if (gate.isBroken)
		{
			gatesMenu.openBtn.SetActive( false );
			gatesMenu.lockBtn.SetActive( false );
			gatesMenu.repairBtn.SetActive( RuntimeGDK.runtime.isGatesCanRepair );
			gatesMenu.repairPrice.text = gate.reloadPrice.ToString();
		}
		else
		{
			gatesMenu.repairBtn.SetActive( !curGate.GetComponent<MovingTurret> ().isFullHP && RuntimeGDK.runtime.isGatesCanRepair );
			gatesMenu.repairPrice.text = gate.curRepairPrice.ToString();

			if( RuntimeGDK.runtime.isGatesActive )
				gatesMenu.openBtn.SetActive( gate.isClosed );
			else 
				gatesMenu.openBtn.SetActive( false );

			gatesMenu.lockBtn.SetActive( !gate.isClosed );
		}

		// A final pass applies money-based dimming and the isGateBtnActive rule.
		GateWindowUpdate();
	}

	public void GateWindowUpdate()
	{
		// Per-frame refresh from Update while curGate is set. It repeats the visibility rules of
		// OpenGateGameMenu and also disables and dims the repair button when its price is above
		// Money: with 30 money, a price of 40 gives alpha 0.5 and a disabled button, while 30
		// gives alpha 1 and an enabled one.
		if (curGate == null) return;
		
		GatesMenu gatesMenu = gateGameMenu.GetComponent<GatesMenu>();
		Gate gate = curGate.GetComponent<Gate>();
		
		if (gate.isBroken)
		{
			gatesMenu.openBtn.SetActive( false );
			gatesMenu.lockBtn.SetActive( false );
			gatesMenu.repairBtn.SetActive (RuntimeGDK.runtime.isGatesCanRepair);
			gatesMenu.repairPrice.text = gate.reloadPrice.ToString();
			if (gate.reloadPrice > TempLevelController.runtime.Money){
				gatesMenu.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 0.5f;
				gatesMenu.repairBtn.GetComponent<BaseButton>().enabled = false;
			} else {
				gatesMenu.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 1;
				gatesMenu.repairBtn.GetComponent<BaseButton>().enabled = true;
			}
		}
		else
		{
            if ( RuntimeGDK.runtime.isGatesCanRepair ) {
                gatesMenu.repairBtn.SetActive( !curGate.GetComponent<MovingTurret>().isFullHP );
                gatesMenu.repairPrice.text = gate.curRepairPrice.ToString();
                if (gate.curRepairPrice > TempLevelController.runtime.Money){
                    gatesMenu.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 0.5f;
                    gatesMenu.repairBtn.GetComponent<BaseButton>().enabled = false;
                } else {
                    gatesMenu.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 1;
                    gatesMenu.repairBtn.GetComponent<BaseButton>().enabled = true;
                }
            } else {
                gatesMenu.repairBtn.SetActive( false );
            }

			if (gate.isClosed)
			{
				gatesMenu.openBtn.SetActive( RuntimeGDK.runtime.isGatesActive );
				gatesMenu.lockBtn.SetActive( false );
			}
			else
			{
				gatesMenu.openBtn.SetActive( false );
				gatesMenu.lockBtn.SetActive( true );
			}
		}
        // With isGateBtnActive false, the open button is hidden whatever the state above.
        if ( !RuntimeGDK.runtime.isGateBtnActive ) {
            gatesMenu.openBtn.SetActive( false );
        }
	}

	public void TrapsWindowUpdate()
	{		
		// Dims and disables the repair and reactivate buttons whose price is above Money. The
		// price is read back by parsing the first UILabel under each button, so that label must
		// hold a whole number like the one ShowTrapsUpgradeMenu writes, or int.Parse throws.
		if (!isTrapMenuOpen) {
			return;
		}
		if (TrapsMenu.runtime.repairBtn.activeSelf){
			if (int.Parse( TrapsMenu.runtime.repairBtn.GetComponentInChildren<UILabel>().text ) > TempLevelController.runtime.Money){
				TrapsMenu.runtime.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 0.5f;
				TrapsMenu.runtime.repairBtn.GetComponent<BaseButton>().enabled = false;
			} else {
				TrapsMenu.runtime.repairBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 1;
				TrapsMenu.runtime.repairBtn.GetComponent<BaseButton>().enabled = true;
			}
		}
		if (TrapsMenu.runtime.reactivateBtn.activeSelf){
            // A reactivate button with no label is simply disabled, and the method ends there.
            if ( TrapsMenu.runtime.reactivateBtn.GetComponentInChildren<UILabel>() == null ) {
                TrapsMenu.runtime.reactivateBtn.GetComponent<BaseButton>().enabled = false;
                return;
            }
			if (int.Parse( TrapsMenu.runtime.reactivateBtn.GetComponentInChildren<UILabel>().text ) > TempLevelController.runtime.Money){
				TrapsMenu.runtime.reactivateBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 0.5f;
				TrapsMenu.runtime.reactivateBtn.GetComponent<BaseButton>().enabled = false;
			} else {
				TrapsMenu.runtime.reactivateBtn.transform.FindChild("Background").GetComponent<UISprite>().alpha = 1;
				TrapsMenu.runtime.reactivateBtn.GetComponent<BaseButton>().enabled = true;
			}
		}
	}

    public void UpdateInfo() {
        // Refreshes both open menus and the trap buttons together, so all three reflect current
        // money and state.
        TrapsWindowUpdate();
        GateWindowUpdate();
        this.FillTraps();
    }

	public void CloseGateGameMenu()
	{
		// Clearing curGate here stops Update's per-frame refresh of the gate menu.
		gateGameMenu.gameObject.SetActive( false );
		curGate = null;
        curBarricade = null;
	}

	public void btnLockGateClick( BaseButton btn )
	{
		// Locking and opening a gate act at once, without the approve step.
		curGate.GetComponent<Gate>().Close();
		CloseTrapMenu();
	}

	public void btnOpenGateClick( BaseButton btn )
	{
		curGate.GetComponent<Gate>().Open( false );
		CloseTrapMenu();
	}

	public void btnRepairGateClick( BaseButton btn )
	{
		// Gate repair does take the approve step; btnApproveClick does the payment.
		ActivateApprove( btn );
	}

	void btnDeleteGateClick(BaseButton btn)
	{
		CloseGateEditorMenu();
	}
	
	void btnTurnLeftClick(BaseButton btn)
	{

		// Each turn button sets an absolute yaw and keeps x and z, here 90 degrees, so pressing it
		// twice gives the same rotation. Right, up and down use 270, 180 and 0.
		if( curGate != null)
            curGate.rotation = Quaternion.Euler( new Vector3( curGate.rotation.eulerAngles.x, 90, curGate.rotation.eulerAngles.z ) );
		if( curBarricade != null)
            curBarricade.source.rotation = Quaternion.Euler( new Vector3( curBarricade.source.eulerAngles.x, 90, curBarricade.source.rotation.eulerAngles.z ) );
	}
	
	void btnTurnRightClick(BaseButton btn)
	{
		if( curGate != null)
            curGate.rotation = Quaternion.Euler( new Vector3( curGate.rotation.eulerAngles.x, 270, curGate.rotation.eulerAngles.z ) );
		if( curBarricade != null)
            curBarricade.source.rotation = Quaternion.Euler( new Vector3( curBarricade.source.rotation.eulerAngles.x, 270, curBarricade.source.rotation.eulerAngles.z ) );
	}
	
	void btnTurnUpClick(BaseButton btn)
	{

		if( curGate != null)
            curGate.rotation = Quaternion.Euler( new Vector3( curGate.rotation.eulerAngles.x, 180, curGate.rotation.eulerAngles.z ) );
		if( curBarricade != null)
            curBarricade.source.rotation = Quaternion.Euler( new Vector3( curBarricade.source.rotation.eulerAngles.x, 180, curBarricade.source.rotation.eulerAngles.z ) );
	}
	
	void btnTurnDownClick(BaseButton btn)
	{

		if( curGate != null)
            curGate.rotation = Quaternion.Euler( new Vector3( curGate.rotation.eulerAngles.x, 0, curGate.rotation.eulerAngles.z ) );
		if( curBarricade != null)
            curBarricade.source.rotation = Quaternion.Euler( new Vector3( curBarricade.source.rotation.eulerAngles.x, 0, curBarricade.source.rotation.eulerAngles.z ) );

	}
	
	void btnCloseGateClick(BaseButton btn)
	{
		CloseGateEditorMenu();
	}
	
	void btnActiveGateClick(BaseButton btn)
	{
		// Toggles whether the gate is active on the level and writes Active or Inactive on the
		// button.
		curGate.GetComponent<Gate>().isActiveOnLevel = !curGate.GetComponent<Gate>().isActiveOnLevel;
		if (curGate.GetComponent<Gate>().isActiveOnLevel)
			btn.GetComponentInChildren<UILabel>().text = "Active";
		else
			btn.GetComponentInChildren<UILabel>().text = "Inactive";
	}

	#region traps menu

	public void HideTraps()
	{
		HideTrapsMenu();
	}

	// close all menus, unselect target, hide kick cell visualisation
	public void CloseTrapMenu()
	{
		// DeactivateApprove runs first, so the armed button gets its background and input back
		// before its menu hides. The chosen cell loses both its IsChosen flag and its renderer.
		// The three references are nulled last, so later handlers see no selection.
		DeactivateApprove();
		if( chosenCellForTrap != null )
		{
			chosenCellForTrap.IsChosen = false;
			chosenCellForTrap.renderer.enabled = false;
		}

		HideTraps();
		HidePlatforms();
		HideTrapsMenu();
		KickTrap.HideCells();
		// Leaving the menu leaves kick mode too, so the next Choose-kick shows the cells again.
		wasKickActivated = false;
		CloseGateEditorMenu();
		CloseGateGameMenu();

		chosenCellForTrap = null;
		curGate = null;
		curBarricade = null;
	}

	void btnChooseKickClick(BaseButton btn)
	{
		// These handlers only arm the confirm step; the action itself runs in btnApproveClick,
		// picked by this button's GameObject name.
		ActivateApprove( btn );
	}

	void btnSellClick(BaseButton btn)
	{
		ActivateApprove( btn );
	}

	void btnRepairClick(BaseButton btn)
	{
		ActivateApprove( btn );
	}
	void btnReloadClick(BaseButton btn)
	{
		ActivateApprove( btn );
	}

	void btnCloseClick (BaseButton btn)
	{
		CloseTrapMenu();
	}

	void btnClosePlatformClick(BaseButton btn)
	{
		ClosePlatformMenu();
		CloseTrapMenu();
	}

	/// <summary>
	/// Set while the chosen trap's kick cells are shown after an approved btnChooseKick; the next
	/// approve hides them.
	/// </summary>
	bool wasKickActivated;
	public void btnTrapClick( BaseButton btn )
	{
		// A buyable trap button, with isDesenable false, arms the confirm step. Otherwise only the
		// description is shown, and when the lock overlay is hidden the button is blocked by
		// price, so the gold alarm plays.
		BtnTrap bt = btn.GetComponent<BtnTrap>();
		if( !bt.isDesenable )
		{
			ActivateApprove( btn );
		}
		else
		{
            if ( !bt.lockGO.activeSelf ) {
                AddGoldAlarm();
            }
			ViewTrapInfoByBtn(bt);
		}
	}

	void ViewTrapInfoByBtn(BtnTrap btn) {
		// Only buttons named btnTrap get a description. It is parented to the button's parent 207
		// units below. If the box's bottom (centre minus half its y scale) falls below viewport y
		// 0 through GUICamera, it moves 180 above instead.
		if (btn.name == "btnTrap") {
			trapDesc.parent = btn.transform.parent;
			trapDesc.localPosition = new Vector3( 0, -207, 0);
			var screenPosBottom = new Vector3(trapDesc.position.x, trapDesc.position.y - trapDesc.localScale.y / 2, trapDesc.position.z);
			if (GUICamera.camera.WorldToViewportPoint(screenPosBottom).y < 0) {
				trapDesc.localPosition = new Vector3( 0, 180, 0);
			}
			// Text is filled only when NewStuffContainer has an entry whose trapType name equals
			// the trap transform's name; with no match, the box shows whatever it held before.
			var curInfo = newStuffContainer.trapsInfo.FirstOrDefault(
				a => a.trapType.ToString() == btn.GetTrapForGameTransform().name);
			if (curInfo != null) {
				
				var ntrap = trapDesc.GetComponent<NewTrap>();
				ntrap.name_lbl.GetComponent<UILocalize>().key =  btn.GetTrapForGameTransform().name;
				ntrap.name_lbl.GetComponent<UILocalize>().Localize();
				ntrap.UpdateStep = GetUpdateStepString( btn.GetTrapForGameTransform().GetComponent<BaseTrap>().upgradeStep );
				ntrap.SetAttackTypeView( curInfo.trapSpecific );
				ntrap.dmg_lbl.text =  btn.GetTrapForGameTransform().GetComponent<BaseTrap>().damage.ToString();
			}
			// A locked button swaps the info box for the lock label.
			trapDesc.FindChild("infoDesk").gameObject.SetActive(!btn.SetButtonLock);
			trapDesc.FindChild("lock_lbl").gameObject.SetActive(btn.SetButtonLock);		
			trapDesc.gameObject.SetActive(true);
		}
	}

	string GetUpdateStepString(int step) {
		// Steps 1 to 3 give a Roman suffix with a leading space; any other step, 0 included, gives
		// an empty string, so the name shows alone.
		if (step == 1)	
			return " I";
		if (step == 2)
			return " II";
		if (step == 3)
			return " III";
		return string.Empty;
	}

	void ViewTrapInfoByTrapTrfm(Transform trap) {
		// Description for a trap already on the map, parented to the upgrade menu with the same
		// below-or-above placement as ViewTrapInfoByBtn.
		trapDesc.gameObject.SetActive(false);
		trapDesc.parent = trapUpgradeMenu;
		trapDesc.localPosition = new Vector3( 0, -207, 0);
		var screenPosBottom = new Vector3(trapDesc.position.x, trapDesc.position.y - trapDesc.localScale.y / 2, trapDesc.position.z);
		if (GUICamera.camera.WorldToViewportPoint(screenPosBottom).y < 0) {
			trapDesc.localPosition = new Vector3( 0, 180, 0);
		}

		// Unity names instances with a (Clone) suffix, so it is stripped before matching;
		// Kapkan_1(Clone) becomes Kapkan_1.
		string trapName = trap.name.Replace("(Clone)", string.Empty);
		var curInfo = newStuffContainer.trapsInfo.FirstOrDefault(
			a => a.trapType.ToString() == trapName);
		if (curInfo != null) {
			
			var ntrap = trapDesc.GetComponent<NewTrap>();
			ntrap.name_lbl.GetComponent<UILocalize>().key = trapName;
			ntrap.name_lbl.GetComponent<UILocalize>().Localize();
			ntrap.UpdateStep = GetUpdateStepString(trap.GetComponent<BaseTrap>().upgradeStep);
			ntrap.type_lbl.GetComponent<UILocalize>().key = curInfo.trapSpecific.ToString();
			ntrap.type_lbl.GetComponent<UILocalize>().Localize();
			// Placed traps show BaseViewDamage, while button descriptions show damage.
			ntrap.dmg_lbl.text = trap.GetComponent<BaseTrap>().BaseViewDamage.ToString();
			ntrap.SetAttackTypeView( curInfo.trapSpecific );
		}
		trapDesc.FindChild("infoDesk").gameObject.SetActive(true);
		trapDesc.FindChild("lock_lbl").gameObject.SetActive(false);		
		trapDesc.gameObject.SetActive(true);
	}

	void ActivateApprove(BaseButton btn)
	{
		// First tap of the two-step confirm: DeactivateApprove restores whichever button was armed
		// before, so only one button is ever armed.
		DeactivateApprove ();

		if( disabledTrapBtn != null )
			disabledTrapBtn.SetActive( true );

		approveBtn.SetActive( true );
		// The pressed button loses its background and input, and approveBtn is placed on top of
		// it, so the next tap at that spot hits approveBtn.
		disabledTrapBtn = btn.gameObject;

		disabledTrapBtn.transform.Find ( "Background").gameObject.SetActive( false );
		disabledTrapBtn.GetComponent<BaseButton> ().enabled = false;

		approveBtn.transform.position = disabledTrapBtn.transform.position;

		// For a trap button, the description goes 170 below the button, or 170 above it when that
		// would leave the viewport.
		if (disabledTrapBtn.name == "btnTrap") {
            trapDesc.parent = disabledTrapBtn.transform.parent;
            trapDesc.parent = disabledTrapBtn.transform.parent;
			trapDesc.localPosition = new Vector3( 0, -170, 0);
			var screenPosBottom = new Vector3(trapDesc.position.x, trapDesc.position.y - trapDesc.localScale.y / 2, trapDesc.position.z);
			if (GUICamera.camera.WorldToViewportPoint(screenPosBottom).y < 0) {
				trapDesc.localPosition = new Vector3( 0, 170, 0);
			}
			var trapTransForGameTransform = disabledTrapBtn.GetComponent<BtnTrap>().GetTrapForGameTransform();
			var curInfo = newStuffContainer.trapsInfo.FirstOrDefault(
				a => a.trapType.ToString() == trapTransForGameTransform.name);
			if (curInfo != null) {
				
				var ntrap = trapDesc.GetComponent<NewTrap>();
				ntrap.name_lbl.GetComponent<UILocalize>().key = trapTransForGameTransform.name;
				ntrap.name_lbl.GetComponent<UILocalize>().Localize();
				ntrap.UpdateStep = GetUpdateStepString(trapTransForGameTransform.GetComponent<BaseTrap>().upgradeStep);
				ntrap.type_lbl.GetComponent<UILocalize>().key = curInfo.trapSpecific.ToString();
				ntrap.type_lbl.GetComponent<UILocalize>().Localize();
				ntrap.SetAttackTypeView( curInfo.trapSpecific );
				ntrap.dmg_lbl.text = disabledTrapBtn.GetComponent<BtnTrap>().GetTrapForGameTransform().GetComponent<BaseTrap>().damage.ToString();
			}
			trapDesc.FindChild("infoDesk").gameObject.SetActive(true);
			trapDesc.FindChild("lock_lbl").gameObject.SetActive(false);		
			trapDesc.gameObject.SetActive(true);
		}
	}

	void DeactivateApprove()
	{
		// Undoes ActivateApprove: hides approveBtn, resets the description for a trap button,
		// gives back Background and BaseButton, and clears disabledTrapBtn; with nothing armed it
		// only hides approveBtn.
		approveBtn.SetActive( false );

		if( disabledTrapBtn != null )
		{
			if (disabledTrapBtn.name == "btnTrap") {
				trapDesc.FindChild("infoDesk").gameObject.SetActive(true);
				trapDesc.FindChild("lock_lbl").gameObject.SetActive(false);
				trapDesc.gameObject.SetActive(false);
			}
			disabledTrapBtn.transform.Find ( "Background").gameObject.SetActive( true );
			disabledTrapBtn.GetComponent<BaseButton> ().enabled = true;
			disabledTrapBtn = null;
		}
		
	}

	public void btnApproveClick(BaseButton btn)
	{
		// Second tap: acts on the button armed by ActivateApprove, chosen by its name, so
		// disabledTrapBtn must be set; names not listed do nothing.
		switch (disabledTrapBtn.name) 
		{
		case "btnTrap":
			if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1) {
				// At level 1 step 7, placing StakesWood_1 hides arrow 0 and any other trap hides
				// arrow 1; the tutorial advances only once both are hidden, so two placements are
				// needed.
				if (tutorialStep == 7) {

					if (disabledTrapBtn.GetComponent<BtnTrap>().GetTrapForGameTransform().name == "StakesWood_1")
					{
						tutorial.arrows[0].gameObject.SetActive(false);
					}
					else
					{
						tutorial.arrows[1].gameObject.SetActive(false);
					}

					if (!tutorial.arrows[0].gameObject.activeSelf && !tutorial.arrows[1].gameObject.activeSelf)
					{
						tutorial.Next();
					}
				}
			}

            if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level2)
            {
                // At level 2 step 3, placing any trap advances the tutorial.
                if (tutorialStep == 3)
                {
                    tutorial.Next();
                }
            }
		    // Reported on every trap placement, before SetTrap runs.
		    AchivementService.instance.Activate(AchiveType.set10traps);

		    TempLevelController.runtime.SetTrap( chosenCellForTrap, disabledTrapBtn.GetComponent<BtnTrap>() );
			CloseTrapMenu();
			break;
		case "btnReload":
			TempLevelController.runtime.ReloadTrap( chosenCellForTrap );

            if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level3)
            {
                // At level 3 step 0, the first approved reload advances the tutorial.
                if (tutorialStep == 0)
                {
                    tutorial.Next();
                }
            }
			CloseTrapMenu();
			break;
		case "btnRepair":
			TempLevelController.runtime.RepairTrap( chosenCellForTrap );
			CloseTrapMenu();
			break;
		case "btnSell":
			// Selling asks again through a popup and freezes time; the popup's buttons call
			// confirmSell or rejectSell, and both set time back to 1 and close the menus.
			Transform popupWin = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.WindowPopup );
			popupWin.gameObject.SetActive(true);
			WindowPopup.runtime.MakeButtonViolet();
			Time.timeScale = 0;
			WindowPopup.runtime.lbl_leftButton.getLocalize(true).key = "Sell";
			WindowPopup.runtime.lbl_leftButton.getLocalize(true).Localize();
			WindowPopup.runtime.lbl_rightButton.getLocalize(true).key = "No";
			WindowPopup.runtime.lbl_rightButton.getLocalize(true).Localize();
			WindowPopup.runtime.lbl_text.getLocalize (true).key = "trap_sale";
			WindowPopup.runtime.lbl_text.getLocalize(true).Localize();
			WindowPopup.runtime.event_leftButtonClicked = confirmSell;
			WindowPopup.runtime.event_rightButtonClicked = rejectSell;
			break;
		case "btnChooseKick":
			// The first approve hides the menus and shows the kick cells for chosenCellForTrap,
			// which stays set for them; the second approve hides the cells again.
			if( !wasKickActivated )
			{
				HideTrapsMenu();
				HideTraps();
				DeactivateApprove();
				KickTrap.ShowCells( chosenCellForTrap, true );
				wasKickActivated = true;
			}
			else
			{
				wasKickActivated = false;
				KickTrap.HideCells();
				
				DeactivateApprove();
			}
			break;
		case "btnRepairGate":
            if ( RuntimeGDK.runtime.tutorialType == TutorialTypes.Level2 ) {
                if ( tutorialStep == 0 ) {
                    tutorial.Next();
                }
            }
            // The price is read back from the label and paid only when Money covers it; with 50
            // money and a price of 40, 10 is left. A gate still broken after Repair is then
            // closed.
            if ( TempLevelController.runtime.Money >= int.Parse( gateGameMenu.GetComponent<GatesMenu>().repairPrice.text ) ) {
                TempLevelController.runtime.Money -= int.Parse( gateGameMenu.GetComponent<GatesMenu>().repairPrice.text );
                Gate gate = curGate.GetComponent<Gate>();
                gate.Repair();
                if ( gate.isBroken ) {
                    gate.Close();
                }
            }
			CloseTrapMenu();
			break;
		}
	}
	#endregion

	#region purchase

	public void BuyGameSourceLive()
	{
		// Logs the purchase attempt with the level number, then opens the in-battle shop;
		// BuyGameSourceGold does the same under its own event name.
		var dictionary = new Dictionary<string, string>();
		dictionary.Add("onlevel", GlobalDataKeeper.currentLevelNum.ToString());
		GameApi.FlurryLogEventWithParams("inbattle_add_live", dictionary);

		Transform wind = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.GameSourceShop );
		wind.GetComponent<GameSourceShopWindow>().Show();
	}
	
	public void BuyGameSourceGold()
	{
		var dictionary = new Dictionary<string, string>();
		dictionary.Add("onlevel", GlobalDataKeeper.currentLevelNum.ToString());
		GameApi.FlurryLogEventWithParams("inbattle_add_gold", dictionary);

		Transform wind = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.GameSourceShop );
		wind.GetComponent<GameSourceShopWindow>().Show();
	}

	public void BuyMoreMoney()
	{

		var dictionary = new Dictionary<string, string>();
		dictionary.Add("onlevel", GlobalDataKeeper.currentLevelNum.ToString());
		GameApi.FlurryLogEventWithParams("inbattle_buy_more_stars", dictionary);

        // Freezes time before opening the money shop, without caching the previous scale.
        Time.timeScale = 0;
		Transform win = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.WindowMoneyShop );
		win.gameObject.SetActive(true);
	}

	public void BuyPotions()
	{
		// Lets the device sleep while the potions shop is open; the time scale is left unchanged.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Transform win = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.PotionsShop );
		win.gameObject.SetActive(true);
	}

	public void OnPotionsExit()
	{
		// Refreshes the in-battle potions panel before closing the shop window.
		IngamePotionsPanel.runtime.Refresh();
		GameMenuController.runtime.CloseWindow();
	}

	#endregion

	public void btnStartWaveClick( BaseButton btn )
	{
        // Ignored while waves are locked, and while time is frozen unless the tutorial window is
        // up.
        if ( !RuntimeGDK.runtime.isCanActiveWave) {
            return;
        }
        if (Time.timeScale == 0 && !tutorial.gameObject.activeSelf) {
            return;
        }

        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1) {
            if (tutorialStep == 10) {
                tutorial.Next();
            }
        }

		// The first press starts spawning and marks the game as started. Later presses spawn the
		// next wave early and pay a bonus for the unused part of the fill timer: with
		// goldForForceStartWave 50 and a fill of 0.5, (int)(50 * 0.5) + 1 gives 26 gold, and a
		// full fill still pays 1.
		if( !SpawnController.runtime.isSpawning )
		{
			SpawnController.runtime.isSpawning = true;
			SpawnController.runtime.SpawnNextWave();
			TempLevelController.runtime.isGameStarted = true;

			TempLevelController.runtime.checkMobPathVisibility();
		}
		else
		{
			UIFilledSprite fillSprite = btn.transform.parent.FindChild("fill").GetComponent<UIFilledSprite>();
			float availableFalseSpawnTimePersent = 1f - fillSprite.fillAmount;
			
			int addMoney = (int)(RuntimeGDK.runtime.prefab_Levels.goldForForceStartWave * availableFalseSpawnTimePersent ) + 1;
			
			SpawnController.runtime.SpawnNextWave();
			TempLevelController.runtime.Money += addMoney;
			AddGoldEffectController.CreateEffectForMenu( btn.transform.position, addMoney );
		}
	}

	public void btnPauseClick( BaseButton btn )
	{
		// Same steps as OpenOptions: cache the time scale, freeze, allow sleep, open the pause
		// window.
		PauseWindow.cachedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Transform win = GameMenuController.runtime.OpenWindow( GameMenuController.GameWindowIndex.PauseWindow );
		win.gameObject.SetActive(true);
	}
    public void btnActivePause(GameObject btn) {
        // Pauses when time is running and resumes when it is frozen; SetPause then overwrites
        // isGamePaused with the state it applied.
        isGamePaused = !isGamePaused;

        SetPause( !( Time.timeScale == 0 ) );
    }
    
    private void OnApplicationPause( bool isPaused ) {
        // Going to the background while time runs pauses the game through SetPause. In both
        // background cases the pause checkbox is unchecked and the music stops. Coming back only
        // restarts the music, and the game stays paused until the player resumes it.
        if ( isPaused && Time.timeScale != 0 ) {
            SetPause( true );
            btnPause.GetComponent<UICheckbox>().isChecked = false;
            SoundConstructor.runtime.SoundStop("Game_Music");
        } else if ( isPaused ) {
            btnPause.GetComponent<UICheckbox>().isChecked = false;
            SoundConstructor.runtime.SoundStop("Game_Music");
        } else if ( !isPaused ) {
            SoundConstructor.runtime.SoundPlay("Game_Music", true);
        }
    }

	public bool isGamePaused;
	public GameObject btnPause;

	public void SetPause(bool isPause)
	{
		// Resuming sets time to 1.0, so an active 1.8 speed-up is dropped, and hides respawns that
		// are active and in default view, which are the ones ViewWaveOut switched on. Pausing
		// freezes time, stops sounds and shows every respawn. Either way, mob path visibility is
		// checked again.
		isGamePaused = isPause;

		if( !isPause )
		{
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
			pauseViewer.Deactivate();
			Time.timeScale = 1.0f;
			btnPause.animation.Stop();
			btnPause.transform.localScale = new Vector3(1,1,1);

            foreach (Vector2 pos in FillGrid.runtime.cellsInf.enemyCells) {
                var mr = FillGrid.runtime.grid.GetNodeAt((int)pos.x, (int)pos.y).nodeCell.monsterRespawn;
                if (mr.gameObject.activeSelf && mr.isDefault()) {
                    mr.gameObject.SetActive(false);
                    mr.SetDefaultView(false);
                }
            }
		}
		else
		{
			btnPause.animation.Play();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			pauseViewer.Activate();
			Time.timeScale = 0;
			SoundConstructor.runtime.StopSounds();
			ViewWaveOut();
		}

		TempLevelController.runtime.checkMobPathVisibility();

	}

	/// <summary>
	/// Показывает все респауны мобов.
	/// </summary>
	void ViewWaveOut()
	{
        // Respawns already active are left as they are; only inactive ones are switched on in
        // default view, which lets SetPause hide just those on resume.
        foreach (Vector2 pos in FillGrid.runtime.cellsInf.enemyCells) {
            var mr = FillGrid.runtime.grid.GetNodeAt((int)pos.x, (int)pos.y).nodeCell.monsterRespawn;
			if (mr.gameObject.activeSelf)
			{
				
			} 
			else 
			{
                mr.gameObject.SetActive(true);
                mr.SetDefaultView(true);
			}
		}
	}

	void btnFastGame()
	{
		// Does nothing while paused or frozen; otherwise it toggles 1.0 to 1.8 and back, and the
		// exact float test works because the same literal is stored.
		if (isGamePaused || Time.timeScale == 0) return;
		if (Time.timeScale != 1.8f) {
			Time.timeScale = 1.8f;
		} else {
			Time.timeScale = 1.0f;
		}
	}

	
	public void WinGame()
	{
		// Unlocks every gameplay feature flag, then scores and records the result once.
		if( !wasEnded )
		{
            RuntimeGDK.runtime.isHeroesActive = true;
            RuntimeGDK.runtime.isGatesActive = true;
            RuntimeGDK.runtime.isGateBtnActive = true;
            RuntimeGDK.runtime.isGatesCanRepair = true;
            RuntimeGDK.runtime.isSellTrapsActive = true;
            RuntimeGDK.runtime.isTrapsActive = true;
            RuntimeGDK.runtime.isKapkanAvailable = true;
			wasEnded = true;

			if( RuntimeGDK.runtime != null )
			{
				LevelInfo li = RuntimeGDK.runtime.levels[ Common.getLoadedLevelInfo().levelNum ];
                gainedStars = 0;
                // With 20 starting lives and minLivesPercentForOneStar 50: 18 lives left gives 3
                // stars, 10 gives 2 since 10 is at least 20 * 50 / 100, and 9 gives 1.
                if ( TempLevelController.runtime.lives >= Common.getLoadedLevelInfo().lives - 2 ) {
                    gainedStars = 3;
                } else if ( TempLevelController.runtime.lives >= (float)Common.getLoadedLevelInfo().lives * Common.getLoadedLevelInfo().minLivesPercentForOneStar / 100f ) {
                    gainedStars = 2;
                } else {
                    gainedStars = 1;
                }

                // Only Normal mode records stars and opens the next level. The stored count is
                // only ever raised, and a rise also asks for the star animation; the next level
                // opens only when the loaded level is levelToPlay.
                if ( Common.getLoadedLevelInfo().mode == LevelModeType.Normal )
                {
                    if ( gainedStars > li.gainedStars ) {
                        RuntimeGDK.runtime.isMustShowStarAnimation = true;
                        RuntimeGDK.runtime.showStarAnimationForLevelNum = li.num;

                        li.gainedStars = gainedStars;
                    }
	
                    if ( Common.loadedLevelNum == RuntimeGDK.runtime.levelToPlay.num ) {
                        RuntimeGDK.runtime.openNextLevel ();
                    }
                }
			}
			LoadWindow( winWindow );

		}
	}

    /// <summary>
    /// Same as WinGame, but with a star count given by the caller instead of one computed from
    /// lives.
    /// </summary>
    public void WinGame(int levelStars) {
        if (!wasEnded) {
            RuntimeGDK.runtime.isHeroesActive = true;
            RuntimeGDK.runtime.isGatesActive = true;
            RuntimeGDK.runtime.isGateBtnActive = true;
            RuntimeGDK.runtime.isGatesCanRepair = true;
            RuntimeGDK.runtime.isSellTrapsActive = true;
            RuntimeGDK.runtime.isTrapsActive = true;
            RuntimeGDK.runtime.isKapkanAvailable = true;
            wasEnded = true;

            if (RuntimeGDK.runtime != null) {
                LevelInfo li = RuntimeGDK.runtime.levels[Common.getLoadedLevelInfo().levelNum];
                gainedStars = levelStars;

                if (Common.getLoadedLevelInfo().mode == LevelModeType.Normal) {
                    if (gainedStars > li.gainedStars) {
                        RuntimeGDK.runtime.isMustShowStarAnimation = true;
                        RuntimeGDK.runtime.showStarAnimationForLevelNum = li.num;

                        li.gainedStars = gainedStars;
                    }

                    if (Common.loadedLevelNum == RuntimeGDK.runtime.levelToPlay.num) {
                        RuntimeGDK.runtime.openNextLevel();
                    }
                }
            }
            LoadWindow(winWindow);
        }
    }

	public void LooseGame()
	{
		// A loss after a win, or a second loss, is ignored through wasEnded.
		if( !wasEnded )
		{
			wasEnded = true;
			LoadWindow( looseWindow );
		}
	}

	public void LoadWindow ( Transform prefab ) {
		// The first call instantiates, and later calls reactivate. If the cached instance was
		// destroyed, Unity's null comparison is true and a fresh one is stored under the same key.
		if ( !openWindows.ContainsKey ( prefab.name ) )
			openWindows.Add ( prefab.name, load( prefab ) );
		else if ( openWindows[prefab.name] != null)
			openWindows[prefab.name].gameObject.SetActive( true );
		else
			openWindows[prefab.name] = load (prefab );
	}

	Transform load( Transform prefab ) {
		// The instance takes the prefab's name, so it has no (Clone) suffix and matches the cache
		// key. It sits beside this window at the origin, keeping the prefab's z, at unit scale.
		Transform win = (Transform)Instantiate( prefab );
		win.name = prefab.name;
		win.parent = transform.parent;
		win.localPosition = new Vector3 ( 0f, 0f, prefab.localPosition.z );
		win.localScale = Vector3.one;

		return win;
	}

	public Transform CreateReloadMarker( BaseTrap trap ) {
		// Places the marker over the trap's cell.
		return CreateReloadMarker( trap.curCell.transform.position );
	}

	public Transform CreateReloadMarker( Vector3 position ) {
		// Converts the world position to GUI space like ShowTraps, parents the marker under this
		// window, then lifts it 50 local units.
		Transform marker = (Transform)Instantiate( reloadMarker );

		var screenCoordinate = Camera.main.WorldToViewportPoint( position );
		screenCoordinate = GUICamera.camera.ViewportToWorldPoint(screenCoordinate);
		screenCoordinate.z = 0;

		marker.parent = transform;
		marker.localScale = Vector3.one;
		marker.position = screenCoordinate;
		marker.localPosition += Vector3.up * 50.0f;
		return marker;
	}

    private void btnNewTrapClick( BaseButton btn ) {
        // Takes the first queued trap name, marks it shown and hides the mob panel if it is open;
        // RemoveAt(0) throws on an empty queue, so one name must be queued.
        string trapName = newTraps[0];
        newTraps.RemoveAt(0);
        GlobalDataKeeper.shownTraps.Add(trapName);
        if ( newMobPanel.isShowing ) {
            newMobPanel.Hide ();
        }
        var curTrapInfo = newStuffContainer.trapsInfo.FirstOrDefault( a => a.trapType.ToString ( ) == trapName );
        // A name with no entry in NewStuffContainer only logs an error.
        if ( curTrapInfo == null ) {
            Debug.LogError ( "This trap is not set up in NewStuffContainer." );
            return;
        }
	}

	void btnNewMobClick( BaseButton btn )
    {
        // Takes the first queued mob name, marks it shown, and hides the button once the queue is
        // empty.
        string mobName = newMobs[0];
        newMobs.RemoveAt(0);
        GlobalDataKeeper.shownMobs.Add(mobName);

        if ( newMobs.Count == 0 ) {
            btnNewMob.SetActive( false );
        }

        var mobInfo = newStuffContainer.mobsInfo.FirstOrDefault( a => a.enemyType.ToString ( ) == mobName );
        if ( mobInfo == null ) {
            Debug.LogError ( "This mob is not set up in NewStuffContainer. Please check it." );
            return;
        }

        newMobPanel.icon_sprite.spriteName = mobName;
        newMobPanel.name_lbl.GetComponent<UILocalize> ().key = mobName;
        newMobPanel.name_lbl.GetComponent<UILocalize> ().Localize();
        // The panel is filled from newMobsInfo by that name, so it must hold an entry for every
        // queued mob, or the indexer throws.
        newMobPanel.dmg_lbl.text = newMobsInfo[mobName].damage.ToString();
        newMobPanel.hp_lbl.text = newMobsInfo[mobName].health.ToString();
        newMobPanel.Show();
	}

	public void AddGoldAlarm() {
		// Played by btnTrapClick when an unlocked trap is too expensive.
		AddGold.Play();
	}

	public void AddLiveAlarm() {
		AddLive.Play();
	}

    void Update() {
        // While a gate menu is open, its prices and buttons follow money changes every frame.
        if (curGate != null)
            GateWindowUpdate();
    }

	public Animation AddGold;
	public Animation AddLive;

    /// <summary>
    /// Stars from the last WinGame call, computed from lives or passed in.
    /// </summary>
    public int gainedStars;
}
