/*
 * Runs one level of play. Awake loads lives and money from the level data or a selected
 * checkpoint, and publishes the instance through the static runtime. Start builds the GUI camera,
 * helper objects and the tutorial choice, then updates mob path visibility a few frames later.
 * Lives, money and wave count are kept here and written to GameWindow labels by SetLives, SetMoney
 * and SetWaves. Building, selling, repairing and reloading traps all change Money, so each one
 * refreshes the UI, and a sale refunds part of the price stored on the cell. When lives reach
 * zero, spawning stops and time freezes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The single active instance is reached through runtime, which each Awake assigns, so a later
/// Awake replaces it.
/// </summary>
public class TempLevelController : BaseObject
{


	/// <summary>
	/// Seconds between low-lives alarms; Update counts minLiveViewTime down from this value and
	/// resets it after each alarm.
	/// </summary>
	private const float minLiveViewTimeConst = 8;

	public static TempLevelController runtime;



	/// <summary>
	/// True from Start until the first SetLives call; while it is set, SetMoney does nothing.
	/// </summary>
	private bool isWaitingStart = false;


	public bool isGameStarted = false;


	// Mobs
	[NonSerialized]
	public List<MovingTurret> mobs = new List<MovingTurret>();


	private bool _isPaused;
	/// <summary>
	/// Setting this also sets Time.timeScale to 0 or 1, which freezes or resumes every time-scaled
	/// update and wait.
	/// </summary>
	public bool isPaused
	{
		get
		{
			return _isPaused;
		}
		set
		{
			_isPaused = value;
			if (_isPaused)
			{
				Time.timeScale = 0;
			}
			else
			{
				Time.timeScale = 1;
			}
		}
	}




	public Transform editorPrefab;

	

	public int lives = 20;
	private bool showLiveViewTime = false;

	private int curWave = 0;
	/// <summary>
	/// Every assignment, even of the same value, rewrites the "cur/max" label and raises
	/// OnWaveEnded, so listeners run once per set.
	/// </summary>
	public int Waves
	{
		get
		{
			return curWave;
		}
		set
		{
			curWave = value;
			SetWaves();

			SendWaveEnded();

		}
	}

	public int maxWaves = 0;


	public event WaveEnded OnWaveEnded;
	public delegate void WaveEnded();


	void SendWaveEnded()
	{
		if (OnWaveEnded != null)
			OnWaveEnded();

	}


	private int wallPrice;


	public Transform mage;
	public Transform archer;
	public Transform barbarian;

	public GameObject go_bg;
	public GameObject go_plants;
	public GameObject go_elements;

	public bool isHideEditor = false;


	public enum TrapTypeTMP
	{
		Trap,
		TrapDelay,
		TrapInstant,
		TrapDelayBig,
		TrapInstantBig,
		TrapKick,
	}

	/// <summary>
	/// Значение которое установил игрок
	/// </summary>
	[HideInInspector]
	public TrapTypeTMP trapType;



	public List<Gate> gates;

	public List<BaseTrap> traps;

	public List<SpawnCrystal> spawnCrystals;



	public bool tapForTrap = true;
	public bool tapForPlatform = false;
	public bool isFreeSpace = false;


	public int heroCount = 0;


	public Camera GUICamera;



	/// <summary>
	/// Fractions of the cell's accumulated trapPrice that are refunded on sale; GetSellPrice picks
	/// one.
	/// </summary>
	private float sellCoef = 0.8f;
	private float brokenSellCoef = 0.5f;
	private float activatedSellCoef = 0.5f;
	private float minLiveViewTime = minLiveViewTimeConst;



	void Update()
	{
		pathViewer.Animate(Time.fixedDeltaTime);

		// The alarm repeats every 8 seconds of scaled time while SetLives keeps the flag on; with
		// timeScale 0, deltaTime is 0 and the countdown stops.
		if (showLiveViewTime)
		{
			minLiveViewTime -= Time.deltaTime;
			if (minLiveViewTime <= 0)
			{
				GameWindow.runtime.AddLiveAlarm();
				minLiveViewTime = minLiveViewTimeConst;
			}
		}
	}

	public Dictionary<HeroName, bool> heroesAlive;
	List<LightmapData> lightMaps;
	GameObject soundController;

	void Awake()
	{

		if (!GlobalDataKeeper.wasInited)
		{
			GlobalDataKeeper.Init();
		}
		LevelDataKeeper.LDKInit();

		if (locationModel == null)
		{
			// Looks up the scene model by two-digit level number: level 7 tries "level_07", then
			// "Level_07".
			locationModel = GameObject.Find("level_" + Common.getLoadedLevelInfo().levelNum.ToString("D2"));
			if (locationModel == null)
			{
				locationModel = GameObject.Find("Level_" + Common.getLoadedLevelInfo().levelNum.ToString("D2"));
			}
		}
		if (locationModel != null)
		{
			// The level scale multiplies the model's own scale per axis: (2,1,1) applied to
			// (1.5,1.5,1.5) gives (3,1.5,1.5).
			Vector3 scale = Common.getLoadedLevelInfo().locationModelScale;
			scale.x *= locationModel.transform.localScale.x;
			scale.y *= locationModel.transform.localScale.y;
			scale.z *= locationModel.transform.localScale.z;
			locationModel.transform.localScale = scale;
		}


		Time.timeScale = 1;

		runtime = this;

		tapForTrap = true;
		tapForPlatform = false;
		isFreeSpace = false;

		lives = Common.getLoadedLevelInfo().lives;
		money = Common.getLoadedLevelInfo().money;

		if (GlobalDataKeeper.boughtUpgrades != null && GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusGoldOnLevelStart))
		{
			money += (int)RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusGoldOnLevelStart);
		}

		// A selected checkpoint replaces both values, including the upgrade bonus. For example,
		// level money 100 plus a bonus of 20 gives 120, and a checkpoint holding 80 then sets it
		// to 80.
		if (Common.getSelectedCheckpoint() != null)
		{
			lives = Common.getSelectedCheckpoint().lives;
			money = Common.getSelectedCheckpoint().money;
		}

		spawnCrystals = new List<SpawnCrystal>();


		// Make sound controller once
		soundController = Instantiate(Resources.Load("Prefabs/Controllers/!SoundController")) as GameObject;

		// Инициализация героев
		heroesAlive = new Dictionary<HeroName, bool>();

		// With no bought heroes, the archer is recorded as bought, so heroesAlive gets at least
		// one entry; Dictionary.Add throws if the list holds a hero twice.
		if (GlobalDataKeeper.boughtHeroes == null ||
			GlobalDataKeeper.boughtHeroes.Count == 0)
		{
			GlobalDataKeeper.boughtHeroes = new List<HeroName>();
			GlobalDataKeeper.boughtHeroes.Add(HeroName.Archer);
		}

		for (int i = 0; i < GlobalDataKeeper.boughtHeroes.Count; i++)
		{
			heroesAlive.Add(GlobalDataKeeper.boughtHeroes[i], true);
		}



		// Created here, before Update first calls it.
		pathViewer = new PathViewer();
	}



	public GameObject locationModel = null;
	public PathViewer pathViewer;

	void Start()
	{
		PlayerPrefs.SetInt("isMustShowFirstSessionAnim", 0);
		RuntimeGDK.runtime.isMustShowFirstSessionAnim = false;
		RuntimeGDK.runtime.isFromLevel = true;
		GameObject go = Instantiate(Resources.Load("Prefabs/Stuff/StuffContainer")) as GameObject;

		go.name = "StuffContainer";
		go.transform.parent = stuffParent;

		// Both labels wait for GameWindow.loaded. SetLives is subscribed first, so it clears the
		// flag and unsubscribes both handlers, and SetMoney still runs in that same broadcast with
		// the flag already cleared.
		isWaitingStart = true;
		GameWindow.loaded += SetLives;
		GameWindow.loaded += SetMoney;


		lightMaps = new List<LightmapData>(LightmapSettings.lightmaps);


		Transform trans = Instantiate(editorPrefab) as Transform;
		trans.name = editorPrefab.name;


		{
			// GUICamera copies the main camera's projection and viewport and draws only the GUI
			// layer. It clears depth only and sits one depth step above the main camera, so it
			// draws over the scene.
			GameObject go_GUICamera = new GameObject("GUICamera");
			go_GUICamera.transform.parent = Camera.main.transform;
			go_GUICamera.transform.localScale = Vector3.one;
			go_GUICamera.transform.localRotation = Quaternion.identity;
			go_GUICamera.transform.localPosition = Vector3.zero;

			GUICamera = go_GUICamera.AddComponent<Camera>();
			GUICamera.aspect = Camera.main.aspect;
			GUICamera.clearFlags = CameraClearFlags.Depth;
			GUICamera.cullingMask = 1 << LayerMask.NameToLayer("GUI");
			GUICamera.farClipPlane = Camera.main.farClipPlane;
			GUICamera.fieldOfView = Camera.main.fieldOfView;
			GUICamera.isOrthoGraphic = Camera.main.isOrthoGraphic;
			GUICamera.nearClipPlane = Camera.main.nearClipPlane;
			GUICamera.orthographic = Camera.main.orthographic;
			GUICamera.orthographicSize = Camera.main.orthographicSize;
			GUICamera.rect = Camera.main.rect;

			// The XOR flips the GUI bit in the main camera's mask; when that bit was set, GUI
			// objects are drawn only by GUICamera.
			Camera.main.cullingMask = Camera.main.cullingMask ^ (1 << LayerMask.NameToLayer("GUI"));

			GUICamera.depth = Camera.main.depth;
			Camera.main.depth--;
		}

		gameObject.AddComponent<ResetSelectedCheckpoint>();

		{
			SoundConstructor.runtime.SoundPlay("Game_Music", true);
		}

		// These static lists outlive scene loads, so they are emptied before this level adds its
		// turrets.
		DisableFlyTrap.allTurrets.Clear();
		ConstantTrap.allTurrets.Clear();

		
		
		RuntimeGDK.runtime.tutorialType = TutorialTypes.None;


		RuntimeGDK.runtime.lastPlayedLevel = RuntimeGDK.runtime.levels[FillGrid.runtime.curLevelInfo.levelNum];


		// Only Normal-mode levels 1, 2, 3, 6, 8, 10, 12 and 14 can start a tutorial. The
		// PlayerPrefs key is "Tutor" plus the enum name, for example "TutorLevel3". Levels 1 and 2
		// call ActivateAllGroup only when their tutorial was already seen.
		if (FillGrid.runtime.curLevelInfo.mode == LevelModeType.Normal)
		{

			switch (FillGrid.runtime.curLevelInfo.levelNum)
			{
				case 1:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level1))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level1;
					}
					else
					{
						FillGrid.runtime.ActivateAllGroup();
					}
					break;
				case 2:

					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level2))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level2;
						// The level 2 tutorial also turns off kapkan availability.
						RuntimeGDK.runtime.isKapkanAvailable = false;
					}
					else
					{
						FillGrid.runtime.ActivateAllGroup();
					}
					break;
				case 3:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level3))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level3;
					}
					break;
				case 6:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level6))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level6;
					}
					break;
				case 10:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level10))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level10;
					}
					break;
				case 14:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level14))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level14;
					}
					break;
				case 12:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level12))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level12;
					}
					break;
				case 8:
					if (!PlayerPrefsX.GetBool("Tutor" + TutorialTypes.Level8))
					{
						RuntimeGDK.runtime.tutorialType = TutorialTypes.Level8;
					}
					break;
				default:
					RuntimeGDK.runtime.tutorialType = TutorialTypes.None;
					break;
			}
		}
		else
		{
			RuntimeGDK.runtime.tutorialType = TutorialTypes.None;
		}

		StartCoroutine(checkMobPathVisibilityDelayed());
	}

	/// <summary>
	/// Waits through three end-of-frame points, so the check runs after the level's first frames
	/// have rendered.
	/// </summary>
	public IEnumerator checkMobPathVisibilityDelayed()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();


		checkMobPathVisibility();
	}

	public void checkMobPathVisibility()
	{
		// The path is shown before the game starts and whenever time is frozen, whether by pause
		// or by a lost game; otherwise it is hidden.
		bool show = false;
		if (!isGameStarted)
		{
			show = true;
		}
		if (Time.timeScale == 0)
		{
			show = true;
		}
		pathViewer.ViewPath(show);
	}


	void SetLives()
	{
		if (GameWindow.runtime != null)
		{
			// The label text is parsed as the previously shown value, and a drop in lives plays
			// the animation on the label's parent.
			if (Convert.ToInt32(GameWindow.runtime.lives_lbl.text) > lives)
			{
				GameWindow.runtime.lives_lbl.transform.parent.animation.Play();
			}
			GameWindow.runtime.lives_lbl.text = lives.ToString();

			
		}

		if (isWaitingStart)
		{
			isWaitingStart = false;
			GameWindow.loaded -= SetLives;
			GameWindow.loaded -= SetMoney;
		}

		// The low-lives alarm depends on mode: it starts at 5 or fewer lives in Normal and at 2 or
		// fewer in Unique; other modes never raise it.
		showLiveViewTime = false;
		if (lives <= 5 && (Common.getLoadedLevelInfo().mode == LevelModeType.Normal))
		{
			showLiveViewTime = true;
		}
		if (lives <= 2 && (Common.getLoadedLevelInfo().mode == LevelModeType.Unique))
		{
			showLiveViewTime = true;
		}
	}


	private Transform _stuffParent;
	public Transform stuffParent
	{
		get
		{
			// Created on first access as a root object, so its local values equal its world
			// position, rotation and scale.
			if (_stuffParent == null)
			{
				_stuffParent = new GameObject("StuffParent").transform;
				_stuffParent.localPosition = Vector3.zero;
				_stuffParent.localRotation = Quaternion.identity;
				_stuffParent.localScale = Vector3.one;
			}
			return _stuffParent;
		}
	}
	private Transform _heroesParent;
	public Transform heroesParent
	{
		get
		{
			if (_heroesParent == null)
			{
				_heroesParent = new GameObject("HeroesParent").transform;
				_heroesParent.localPosition = Vector3.zero;
				_heroesParent.localRotation = Quaternion.identity;
				_heroesParent.localScale = Vector3.one;
			}
			return _heroesParent;
		}
	}


	void SetMoney()
	{
		if (isWaitingStart)
		{
			return;
		}

		if (GameWindow.runtime != null)
		{
			// The animation plays only when money rose above the shown value, for example a label
			// of 40 and Money of 55.
			if (Convert.ToInt32(GameWindow.runtime.money_lbl.text) < Money)
			{
				GameWindow.runtime.money_lbl.transform.parent.animation.Play();
			}
			GameWindow.runtime.money_lbl.text = Money.ToString();
		}
	}


	public int money = 20;
	/// <summary>
	/// Setting Money refreshes GameWindow and the label; Awake writes the money field directly and
	/// skips both.
	/// </summary>
	public int Money
	{
		get
		{
			return money;
		}
		set
		{
			money = value;
			GameWindow.runtime.UpdateInfo();

			SetMoney();
		}
	}

	void SetWaves()
	{
		if (GameWindow.runtime != null)
		{
			GameWindow.runtime.waves_lbl.text = curWave.ToString() + "/" + maxWaves.ToString();
		}
	}




	/// <summary>
	/// Cells that hold a barricade, in placement order; nothing in this class removes entries.
	/// </summary>
	public List<Cell> barricades = new List<Cell>();

	/// <summary>
	/// Returns with no change on a trap-blocked cell or a null prefab. Otherwise it replaces any
	/// trap object, marks the node unwalkable and blocked, and stores the barricade in cell.source
	/// rather than cell.trap.
	/// </summary>
	public void SetBarricade(Cell cell, GameObject instance, float angle = 0)
	{
		if (FillGrid.runtime.cellsInf.trapBlockCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			return;
		}

		if (instance == null)
		{
			return;
		}

		if (cell.trap != null)
		{
			Destroy(cell.trap);
		}


		// platformType stays, so a destroyed barricade gives its cell's platform back (BaseWall).
		cell.trapType = TrapType.Barricade;
		GameObject go = Instantiate(instance) as GameObject;
		go.transform.position = cell.transform.position;
		go.GetComponent<BaseTrap>().curCell = cell;
		cell.node.IsWalkable = false;
		cell.node.IsBlocked = true;

		go.transform.parent = TrapKeeper.runtime.trapsParent;

		cell.source = go.transform;

		// Only the Y angle comes from the caller; the prefab's X and Z tilt are kept.
		go.transform.rotation = Quaternion.Euler(new Vector3(go.transform.rotation.eulerAngles.x, angle, go.transform.rotation.eulerAngles.z));
		barricades.Add(cell);
	}

	/// <summary>
	/// Places a trap without charging money or adding to trapPrice, so a later sale refunds from
	/// whatever trapPrice the cell already had.
	/// </summary>
	public void SetTrapByPrefab(Cell cell, GameObject instantiatePrefab)
	{
		if (FillGrid.runtime.cellsInf.trapBlockCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			return;
		}

		if (instantiatePrefab == null)
		{
			return;
		}

		if (cell.trap != null)
		{
			Destroy(cell.trap);
		}

		// Ставим выбранный трап
		GameObject go = Instantiate(instantiatePrefab) as GameObject;
		go.transform.position = cell.transform.position;
		go.GetComponent<BaseTrap>().curCell = cell;
		go.transform.parent = TrapKeeper.runtime.trapsParent;

		// Снимаем выбор с клетки
		cell.IsChosen = false;
		cell.node.IsWalkable = true;
		// Указываем тип трапа для клетки
		cell.trapType = go.GetComponent<BaseTrap>().upgradeTrapType;
		cell.trap = go.gameObject;

		// Запоминаем кактус, чтобы дальше включать, выключять его
		traps.Add(go.GetComponent<BaseTrap>());
	}

	/// <summary>
	/// Returns false with no money taken when the cell is trap-blocked, the button has no trap, or
	/// money is short.
	/// </summary>
	public bool SetTrap(Cell cell, BtnTrap btnTrap)
	{
		if (FillGrid.runtime.cellsInf.trapBlockCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			return false;
		}

		// Money checking
		int price = 0;
		Transform instantiateTrap = btnTrap.GetTrapForGameTransform();
		if (instantiateTrap == null)
		{
			return false;
		}
		// The price is read from the button's label text, so that text must hold a plain integer.
		price = int.Parse(btnTrap.price.text);
		
		if (Money < price)
		{
			return false;
		}
		// trapPrice accumulates across builds on the same cell: building for 100 and then
		// upgrading for 50 leaves 150, and a sale refunds a fraction of that total.
		Money -= price;

		cell.trapPrice += price;

		if (cell.trap != null)
		{
			Destroy(cell.trap);
		}

		// Ставим выбранный трап
		Transform go = Instantiate(instantiateTrap) as Transform;
		go.position = cell.transform.position;
		go.GetComponent<BaseTrap>().curCell = cell;
		go.parent = TrapKeeper.runtime.trapsParent;

		BaseTrap trap = go.GetComponent<BaseTrap>();

		// Убираем спрайты
		KickTrap.HideCells();
		// Снимаем выбор с клетки
		cell.IsChosen = false;
		// Указываем тип трапа для клетки
		cell.trapType = trap.upgradeTrapType;
		cell.trapPlatform.SetActive(false);
		cell.trap = go.gameObject;

		// Запоминаем кактус, чтобы дальше включать, выключать его
		this.traps.Add(trap);

		
		// Эффекты
		if (trap.curTrapType == TrapType.Base1_0)
		{
			SoundConstructor.runtime.SoundPlay("Build1", false);
		}
		else if (trap.curTrapType == TrapType.Base9_0)
		{
			SoundConstructor.runtime.SoundPlay("Build9", false);
		}
		else if (trap.curTrapType.ToString().Contains("9"))
		{
			SoundConstructor.runtime.SoundPlay("upgrade9", false);
		}
		else
		{
			SoundConstructor.runtime.SoundPlay("upgrade1", false);
		}

		// создание эффекта создания трапа
		Transform obj = null;
		// The effect is chosen by the spawned object's name, while the sound above is chosen by
		// the trap type. The effect starts 5 units above the trap and is destroyed after one
		// second.
		if (go.name.Contains("9"))
		{
			obj = Instantiate(StuffContainer.runtime.trap9CreateEffect) as Transform;
		}
		else
		{
			obj = Instantiate(StuffContainer.runtime.trap1CreateEffect) as Transform;
		}
		obj.position = go.position + new Vector3(0, 5, 0);
		Destroy(obj.gameObject, 1);
		return true;
	}


	public void SellTrap(Cell cell)
	{
		if (cell.trap == null)
		{
			return;
		}
		BaseTrap trap = cell.trap.GetComponent<BaseTrap>();

		// The refund is computed before anything is cleared, because GetSellPrice reads trapPrice
		// through the trap's curCell.
		Money += GetSellPrice(trap);

		// A closed trap had its node blocked, so selling removes the node from the grid's blocked
		// list and unblocks it.
		if (trap.isClosed)
		{
			// Делаем клетки кликабельными
			FillGrid.runtime.grid.blockedNodes.Remove(cell.node);
			cell.node.IsBlocked = false;
		}
		
		Destroy(cell.trap);
		cell.trap = null;
		// The cell returns to its platform type with the platform shown and rebuilt, and trapPrice
		// is reset so the next build starts from zero.
		cell.trapType = cell.platformType;
		cell.trapPlatform.SetActive(true);
		FillGrid.runtime.CreatePlatform(cell, CellController.runtime.GetPlatformMaterial(cell.trapType), false);
		cell.trapPrice = 0;
		
	}

	/// <summary>
	/// The activated check comes first, then broken, then the full rate. A trapPrice of 150 refunds
	/// 120 when intact and 75 otherwise; the cast truncates, so 151 × 0.8 = 120.8 refunds 120.
	/// </summary>
	public int GetSellPrice(BaseTrap trap)
	{
		float coef = 0f;
		if (trap.wasActivated)
		{
			coef = activatedSellCoef;
		}
		else if (trap.isBroken)
		{
			coef = brokenSellCoef;
		}
		else
		{
			coef = sellCoef;
		}
		return (int)(trap.curCell.trapPrice * coef);
	}



	/// <summary>
	/// Charges repairPrice only when it is affordable; an empty cell or short money returns false
	/// with nothing changed.
	/// </summary>
	public bool RepairTrap(Cell cell)
	{
		if (cell.trap == null)
		{
			return false;
		}

		BaseTrap trap = cell.trap.GetComponent<BaseTrap>();

		int price = trap.repairPrice;
		if (Money < price)
		{
			return false;
		}

		Money -= price;

		trap.Repair();	

		return true;

	}



	public bool ReloadTrap(Cell cell)
	{
		if (cell.trap == null)
		{
			return false;
		}
		BaseTrap trap = cell.trap.GetComponent<BaseTrap>();

		int price = trap.reloadPrice;


		// Change price 
		if (trap.upgradeTrapType == TrapType.Kapkan1_0 || trap.upgradeTrapType == TrapType.Dynamite9_0
			|| trap.upgradeTrapType == TrapType.Kapkan1_1 || trap.upgradeTrapType == TrapType.Dynamite9_1)
		{
			// For the four kapkan and dynamite types, an activated lock makes the reload cost
			// repairPrice instead of reloadPrice.
			if (trap.isLockActivated)
			{
				price = trap.repairPrice;
			}
		}


		// The lock is cleared only after this check passes, so a reload the player cannot afford
		// leaves the lock set.
		if (Money < price)
		{
			return false;
		}

		// Clear lock
		if (trap.upgradeTrapType == TrapType.Kapkan1_0 || trap.upgradeTrapType == TrapType.Dynamite9_0
			|| trap.upgradeTrapType == TrapType.Kapkan1_1 || trap.upgradeTrapType == TrapType.Dynamite9_1)
		{
			if (trap.isLockActivated)
			{
				trap.isLockActivated = false;
			}
		}

		Money -= price;

		trap.Reload();
		return true;

	}






	/// <summary>
	/// Lives are clamped at zero. Reaching zero stops spawning, freezes time and shows the loss
	/// screen before the label refresh; a negative count adds lives.
	/// </summary>
	public void MinusLive(int liveCount = 1)
	{
		

		lives -= liveCount;

		

		if (lives <= 0)
		{
			lives = 0;
			SpawnController.runtime.StopSpawning();
			Time.timeScale = 0;
			GameWindow.runtime.LooseGame();
		}


		// Refreshes the label and re-evaluates the low-lives alarm after every change.
		SetLives();
	}

	/// <summary>
	/// Each call flips the pause state, and the isPaused setter switches Time.timeScale between 0
	/// and 1.
	/// </summary>
	public void Pause()
	{
		isPaused = !isPaused;
		 
	}
};
