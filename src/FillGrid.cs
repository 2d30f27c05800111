/*
 * Builds the level's board of cell objects from saved LevelCellInformation, or an all-walkable
 * blank board when no level info is loaded, and exposes it through the static runtime reference.
 * Awake must set runtime before Fill, because Grid's constructor calls back into CreateCell for
 * every node; Fill then reads kick links and places enemy respawn markers. CreateCell applies each
 * cell's platforms, traps, hero and finish cells, barricades and gates, and hooks the node's
 * walkability change so listeners and the mob path check run again. Start then places spawn
 * crystals, filtered by any selected checkpoint, and hides the Cell layer from the main camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FillGrid : MonoBehaviour {

	public delegate void GridFilled();

	/// <summary>
	/// Raised with a null argument whenever any node's walkability changes.
	/// </summary>
	public event Delegate_ValueChanged<System.Object> event_cellsPassabilityChanged;

	/// <summary>
	/// The FillGrid that last ran Awake; Grid reaches CreateCell through it.
	/// </summary>
	public static FillGrid runtime;

	public Transform cellPrefab;
	public Transform blockParent;
	public int rowCount;
	public int colCount;

	[System.NonSerialized] public Grid grid;
	/// <summary>
	/// Indexed [y, x]: the first dimension has colCount entries and the second rowCount, matching a
	/// Grid built with width rowCount and height colCount.
	/// </summary>
	public Transform[,] cells;
	[System.NonSerialized] public JumpPointSearch jps;
	public LevelCellInformation cellsInf;

	[HideInInspector] public StaticLevelInfo curLevelInfo;

	public GameObject finish;

	/// <summary>
	/// Cleared once a saved level is loaded; CreateCell then reads walkability and contents from
	/// cellsInf instead of making every node walkable.
	/// </summary>
	private bool isNewCells = true;


	/// <summary>
	/// Cells whose platform starts hidden, keyed by visibility group number so that ActivateGroup
	/// can reveal a whole group at once.
	/// </summary>
	public Dictionary<int, List<Cell>> visibleGroups = new Dictionary<int, List<Cell>>();

	void Awake() {
		transform.position = new Vector3(45.5f, 1, 1);
		runtime = this;
		cells = new Transform[colCount, rowCount];
		jps = new JumpPointSearch();

		var levelsInfoKeeper = Common.getLevelsInfoKeeper();
		curLevelInfo = Common.getLoadedLevelInfo(levelsInfoKeeper);

		if(curLevelInfo != null){
			isNewCells = false;
			cellsInf = curLevelInfo.cellsInfo;
		}
		else
			cellsInf = new LevelCellInformation();

		// The board has to exist before the hero copies below are parented under the level.
		Fill ();

		// With no saved level loaded nothing is placed, so no heroes are put on the board either.
		if(curLevelInfo != null && !curLevelInfo.isWithoutHeroes){
			// Each non-null target is swapped for a fresh copy with the same name, parented under
			// heroesParent, so the list now points to the copies.
			for(int i = 0; i < EnemyController.runtime.targets.Count; i++){
				if(EnemyController.runtime.targets[i] != null){
					var newTurret = Instantiate(EnemyController.runtime.targets[i].transform) as Transform;
					newTurret.name = EnemyController.runtime.targets[i].gameObject.name;
					EnemyController.runtime.targets[i] = newTurret.GetComponent(typeof(MovingTurret)) as MovingTurret;

					newTurret.parent = TempLevelController.runtime.heroesParent;
				}
			}
		}
	}

	void Start(){
		CellController.runtime.heroCells_b = cellsInf.heroCells;

		var blockContaner = GameObject.Find("Blocks");
		if(blockContaner != null){
			blockParent = blockContaner.transform;
		}

		if(curLevelInfo != null){
			foreach(var curInfo in curLevelInfo.spawnCrystals){
				// With a checkpoint selected, only crystals whose cell also appears in that
				// checkpoint's list are placed.
				if(Common.getSelectedCheckpoint() != null){
					if(!Common.getSelectedCheckpoint().spawnCrystals.Any(a => a.cellCoords == curInfo.cellCoords)){
						continue;
					}
				}

				SetSpawnCrystal(grid.GetNodeAt((int)curInfo.cellCoords.x, (int)curInfo.cellCoords.y).nodeCell, curInfo);
			}
		}

		// Clears the Cell layer bit from the culling mask, so cell tiles are not drawn by the main
		// camera.
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Cell"));
	}

	/// <summary>
	/// Every slot of cells must already hold a cell with a Cell component.
	/// </summary>
	public void InitCells(){
		for(int i = 0; i < cells.GetLength(0); i++){
			for(int j = 0; j < cells.GetLength(1); j++){
				cells[i, j].GetComponent<Cell>().node.Init();
			}
		}
	}

	/// <summary>
	/// Called by the Grid constructor for each position, so inside this method the grid field still
	/// holds the previous grid, or null on the first fill.
	/// </summary>
	public Node CreateCell(int x, int y){
		var cell = Instantiate(cellPrefab) as Transform;
		cell.renderer.enabled = false;
		cell.parent = transform;
		// Centers the board on this transform. For example, with rowCount 10 and scale.x 1, column
		// 0 sits at x = -50 and column 9 at x = 40; the z offset uses colCount and scale.y.
		cell.localPosition = new Vector3(-rowCount/2f * cell.localScale.x*10 + x * cell.localScale.x*10, 0, -colCount/2f * cell.localScale.y*10 + y * cell.localScale.y*10);
		// The name is one-based: node (0, 0) becomes "Cell_1_1".
		cell.name = "Cell_" + (x + 1) + "_" + (y + 1);

		cell.GetComponent<Cell>().node = new Node();
		var node = cell.GetComponent<Cell>().node;

		node.x = x;
		node.y = y;
		node.nodeCell = cell.GetComponent<Cell>();

		if (isNewCells == false){
			// Saved rows are indexed by y and each row's entries by x; walking and flying share
			// one flag.
			node.IsWalkable = cellsInf.cells[y].cells[x];
			node.IsFlyable = node.IsWalkable;

			// Platform data is applied only when this row has a type entry for column x; otherwise
			// the cell keeps its defaults.
			if(cellsInf.cells[y].cellPlatformType != null && cellsInf.cells[y].cellPlatformType.Count > x){

				if(cellsInf.cells[y].cellPlatformVisible.Count > x){
					node.nodeCell.isPlatformVisible = cellsInf.cells[y].cellPlatformVisible[x];
					// A hidden platform joins a visibility group only when a group number is saved
					// for it; group -1 means it belongs to no group.
					if(!node.nodeCell.isPlatformVisible && cellsInf.cells[y].cellPlatformVisibleGroup.Count > x){
						node.nodeCell.visibleGroup = cellsInf.cells[y].cellPlatformVisibleGroup[x];
						if(!visibleGroups.ContainsKey(node.nodeCell.visibleGroup))
							visibleGroups.Add(node.nodeCell.visibleGroup, new List<Cell>());

						visibleGroups[node.nodeCell.visibleGroup].Add(node.nodeCell);
					}
					else{
						node.nodeCell.visibleGroup = -1;
					}
				}
				else{
					node.nodeCell.isPlatformVisible = true;
					node.nodeCell.visibleGroup = -1;
				}

				// The saved integer is cast to TrapType; values without a case below are reset to
				// None, and platformType then copies the final value.
				node.nodeCell.trapType = (TrapType) cellsInf.cells[y].cellPlatformType[x];
				if(node.nodeCell.trapType != TrapType.None){
					switch(node.nodeCell.trapType){
						case TrapType.Base1_0:
						case TrapType.Base9_0:
							// CreatePlatform adds nothing when CellController returns no material
							// for this type.
							CreatePlatform(node.nodeCell, CellController.runtime.GetPlatformMaterial(node.nodeCell.trapType), false);
						break;

						case TrapType.Dynamite9_0:
							GameObject mine = Resources.Load("Prefabs/Traps/Powder_9") as GameObject;
							TempLevelController.runtime.SetTrapByPrefab(node.nodeCell, mine);
						break;

						case TrapType.Dynamite9_1:
							mine = Resources.Load("Prefabs/Traps/PowderUp_9") as GameObject;
							TempLevelController.runtime.SetTrapByPrefab(node.nodeCell, mine);
						break;

						case TrapType.Kapkan1_0:
							mine = Resources.Load("Prefabs/Traps/Kapkan_1") as GameObject;
							TempLevelController.runtime.SetTrapByPrefab(node.nodeCell, mine);
						break;

						case TrapType.Kapkan1_1:
							mine = Resources.Load("Prefabs/Traps/KapkanBig_1") as GameObject;
							TempLevelController.runtime.SetTrapByPrefab(node.nodeCell, mine);
						break;

						default:
							node.nodeCell.trapType = TrapType.None;
						break;
					}
				}
				node.nodeCell.platformType = node.nodeCell.trapType;
			}

			foreach(var heroCellPos in cellsInf.heroCells){
				// Stops at the first match, so a repeated position blocks the cell only once.
				if(heroCellPos == new Vector2(x, y)){
					CellController.runtime.isNextCellHero = true;

					CellController.runtime.BlockCell(node.nodeCell, true);
					break;
				}
			}

			foreach(var finishCellPos in cellsInf.targetCells){
				if(finishCellPos == new Vector2(x, y)){
					// When more than one finish cell exists, the finish field ends up holding the
					// last one created.
					var finish = Instantiate(Resources.Load("Prefabs/Stuff/MonstrFinish")) as GameObject;
					node.nodeCell.monsterFinish = finish;
					finish.transform.position = node.nodeCell.transform.position + new Vector3(0f, 0.1f, 0f);
					finish.transform.rotation = node.nodeCell.transform.rotation;
					finish.transform.localScale = node.nodeCell.transform.localScale;
					finish.transform.parent = TempLevelController.runtime.stuffParent;

					CellController.runtime.isNextCellTarget = true;
					CellController.runtime.BlockCell(node.nodeCell, true);

					this.finish = finish;
					break;
				}
			}

			// No break here: duplicate barricade entries for a cell each call SetBarricade.
			foreach(var barricadeCell in cellsInf.barricades){
				if(barricadeCell.coords == new Vector2(x, y)){
					var barricade = Resources.Load("Prefabs/Traps/Barricade") as GameObject;
					TempLevelController.runtime.SetBarricade(node.nodeCell, barricade, barricadeCell.rotation);
				}
			}


			// When the loaded level lists gates, those replace the cellsInf gates; the level mode
			// selects which isActiveOnLevel entry applies, and a gate saved as opened is created
			// unclosed.
			if (curLevelInfo != null && curLevelInfo.gates.Count > 0){
				foreach (var gateCell in curLevelInfo.gates){
					if(gateCell.nodeCoord == new Vector2(x, y)){
						SetGate(node.nodeCell, false, !gateCell.isOpened, gateCell.isActiveOnLevel[(int)curLevelInfo.mode], gateCell.rotation);
					}
				}
			}
			else{
				foreach(var gateCell in cellsInf.gates){
					if(gateCell.coords == new Vector2(x, y)){
						SetGate(node.nodeCell, false, gateCell.isClosed, true, gateCell.rotation);
					}
				}
			}
		}
		else
			node.IsWalkable = true;

		cells[y,x] = cell;
		// Subscribed last, so walkability set while this cell loads does not raise the passability
		// event.
		node.event_IsWalkableChanged += handleCellIsWalkableChanged;

		return cell.GetComponent<Cell>().node;
	}

	/// <summary>
	/// Unknown group numbers and cells without a platform are skipped.
	/// </summary>
	public void ActivateGroup(int groupNum){
		if(visibleGroups.ContainsKey(groupNum)){
			for(int i = 0; i < visibleGroups[groupNum].Count; i++){
				if(visibleGroups[groupNum][i].trapPlatform != null)
					visibleGroups[groupNum][i].trapPlatform.SetActive(true);
			}
		}
	}

	public void ActivateAllGroup(){
		foreach(var group in visibleGroups){
			ActivateGroup(group.Key);
		}
	}

	/// <summary>
	/// Runs after the Grid constructor has returned, because it looks cells up through grid. Each
	/// respawn marker starts inactive, and its cell is blocked with isNextCellEnemy set.
	/// </summary>
	public void SetEnemyCells(){
		foreach(var enemyPos in cellsInf.enemyCells){
			var node = grid.GetNodeAt((int)enemyPos.x, (int)enemyPos.y).nodeCell;

			var monstrRespawn = Instantiate(Resources.Load("Prefabs/Interface/Game/MonstrRespawn")) as GameObject;
			node.monsterRespawn = monstrRespawn.GetComponent<MonstrRespawn>();
			monstrRespawn.transform.position = (node.transform.position + new Vector3(0f, 0.1f, 0f));
			monstrRespawn.transform.parent = TempLevelController.runtime.stuffParent;
			monstrRespawn.SetActive(false);

			CellController.runtime.isNextCellEnemy = true;
			CellController.runtime.BlockCell(node, true);
		}
	}

	/// <summary>
	/// i runs over x (rowCount) and j over y (colCount), so cellsInf.cells[j].kickCells[i] holds
	/// the links for cell (i, j).
	/// </summary>
	public void FillInfo(){
		for(int i = 0; i < rowCount; i++){
			for(int j = 0; j < colCount; j++){
				var node = grid.GetNodeAt(i, j);

				if(cellsInf.cells[j].kickCells != null && cellsInf.cells[j].kickCells.Count > i && 
				   cellsInf.cells[j].kickCells[i] != null && cellsInf.cells[j].kickCells[i].coords.Count > 0){
					for(int k = 0; k < cellsInf.cells[j].kickCells[i].coords.Count; k++){

						var x = cellsInf.cells[j].kickCells[i].coords[k].x;
						var y = cellsInf.cells[j].kickCells[i].coords[k].y;

						// Coordinates are clamped to 0..100 and written back into cellsInf; for
						// example, (-3, 120) becomes (0, 100).
						x = Mathf.Clamp(x, 0, 100);
						y = Mathf.Clamp(y, 0, 100);

						cellsInf.cells[j].kickCells[i].coords[k] = new Vector2(x, y);

						node.nodeCell.kickCells.Add(grid.GetNodeAt((int)x, (int)y).nodeCell);
						// types is read in step with coords, so both lists are expected to have
						// the same length.
						node.nodeCell.kickTypes.Add((KickTypes)cellsInf.cells[j].kickCells[i].types[k]);
					}
				}
			}
		}
	}

	/// <summary>
	/// The platform object is created only on the first call for a cell; later calls only swap its
	/// shared material. A null material leaves the cell unchanged.
	/// </summary>
	public void CreatePlatform(Cell cell, Material material, bool isTapSet = false){
		if(material == null)
			return;

		if(cell.trapPlatform == null){
			var platform = Instantiate(Resources.Load("Prefabs/Stuff/TrapPlatform")) as GameObject;
			cell.trapPlatform = platform;

			platform.transform.position = cell.gameObject.transform.position + new Vector3(0f, 0.1f, 0f);
			platform.transform.rotation = cell.gameObject.transform.rotation;
			platform.transform.localScale = cell.gameObject.transform.localScale;
			platform.transform.parent = TempLevelController.runtime.stuffParent;
			if(isTapSet){
				KickTrap.ShowCells(cell, true);
			}

			// A platform marked hidden is created inactive until ActivateGroup shows it.
			if(cell.isPlatformVisible == false)
				platform.SetActive(false);
		}

		cell.trapPlatform.renderer.sharedMaterial = material;
	}

	/// <summary>
	/// The grid has to be built before FillInfo and SetEnemyCells, since both look nodes up through
	/// it.
	/// </summary>
	void Fill(){
		grid = new Grid(rowCount, colCount);
		FillInfo();
		SetEnemyCells();
	}

	/// <summary>
	/// Destroys the children immediately and forgets their platform groups, so the old cells are
	/// gone before Fill creates new ones under the same parent.
	/// </summary>
	public void Refill(){
		var childCount = transform.childCount;

		// Goes from the last child down, because each immediate destroy removes a child and shifts
		// the indices after it.
		for(int i = childCount - 1; i >= 0; i--){
			DestroyImmediate(transform.GetChild(i).gameObject);
		}
		visibleGroups.Clear();

		Fill();
	}

	/// <summary>
	/// Labels spawn cells with 1, 2, 3 in list order and returns the same list cellsInf holds.
	/// </summary>
	public List<Vector2> ShowSpawnPoints(){
		int i = 1;
		foreach(var enemyPos in cellsInf.enemyCells){
			var node = grid.GetNodeAt((int)enemyPos.x, (int)enemyPos.y).nodeCell;

			node.renderer.enabled = true;
			node.text.gameObject.SetActive(true);
			node.text.renderer.material.color = Color.red;
			node.text.text = i.ToString();
			i++;
		}

		return cellsInf.enemyCells;
	}

	public void HideSpawnPoints(){
		foreach(var enemyPos in cellsInf.enemyCells){
			var node = grid.GetNodeAt((int)enemyPos.x, (int)enemyPos.y).nodeCell;

			node.text.gameObject.SetActive(false);
			node.renderer.enabled = false;
		}
	}

	/// <summary>
	/// The new walkability value is not used; each change starts another delayed path check
	/// coroutine on this component.
	/// </summary>
	private void handleCellIsWalkableChanged(bool isWalkable) {
		if(event_cellsPassabilityChanged != null)
			event_cellsPassabilityChanged(null);
		StartCoroutine(TempLevelController.runtime.checkMobPathVisibilityDelayed());
	}

	/// <summary>
	/// Does nothing when the cell already holds a trap or platform. Otherwise it adds the gate to
	/// TempLevelController's gates and CellController's gateCells, and turns it by rotation degrees
	/// about the vertical axis.
	/// </summary>
	public void SetGate(Cell setCell, bool isNeedToOpenMenu = true, bool isClosed = true, bool isActiveOnLevel = true, float rotation = 0){
		if(setCell.trap != null || setCell.trapPlatform != null)
			return;

		var newGate = Instantiate(TrapKeeper.runtime.gatePrefab) as GameObject;
		var gate = newGate.GetComponent<Gate>();
		gate.curCell = setCell;
		gate.transform.position = setCell.transform.position;
		gate.transform.parent = TempLevelController.runtime.stuffParent;
		setCell.trap = newGate;
		TempLevelController.runtime.gates.Add(gate);
		CellController.runtime.gateCells.Add(new Vector2(setCell.node.x, setCell.node.y));
		if(isNeedToOpenMenu){
			GameWindow.runtime.OpenGateEditorMenu(gate.transform);
			GameWindow.runtime.OpenGateGameMenu(gate.transform);
		}
		gate.GetComponent<Gate>().isClosed = isClosed;
		gate.GetComponent<Gate>().isActiveOnLevel = isActiveOnLevel;
		gate.transform.rotation = Quaternion.Euler(0, rotation, 0);

		if(Common.getSelectedCheckpoint() != null){
			var checkpointInfo = Common.getSelectedCheckpoint().gates.FirstOrDefault(a => 
			                                                         a.cellCoords.x == setCell.node.x &&
			                                                         a.cellCoords.y == setCell.node.y
			);

			// Saved checkpoint state for this cell overrides isClosed and also sets wasActivated
			// and the starting health.
			if(checkpointInfo != null){
				gate.GetComponent<Gate>().isClosed = checkpointInfo.isClosed;
				gate.GetComponent<Gate>().wasActivated = checkpointInfo.wasActivated;

				if(gate.GetComponent<MovingTurret>() != null){
					gate.GetComponent<MovingTurret>().healthToInitWith = checkpointInfo.hp;
				}
			}
		}
	}

	/// <summary>
	/// Places the crystal at the cell's position with its saved info; the cell itself is not marked
	/// or blocked.
	/// </summary>
	public void SetSpawnCrystal(Cell setCell, SpawnCrystalInfo info){
		var newSpawnCrystal = Instantiate(TrapKeeper.runtime.spawnCrystalPrefab) as GameObject;
		var spawnCrystal = newSpawnCrystal.GetComponent<SpawnCrystal>();

		spawnCrystal.info = info;

		spawnCrystal.transform.position = setCell.transform.position;
		spawnCrystal.transform.parent = TempLevelController.runtime.stuffParent;
	}
}
