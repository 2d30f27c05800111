/*
 * Edits a level grid through one instance registered in runtime. It marks cells as hero, enemy,
 * target, gate, crystal or blocked, and keeps hero, enemy, target and gate coordinates in lists.
 * The isNextCell flags decide what the next chosen cell in BlockCell becomes, and the flag that is
 * applied is cleared so only one cell is affected. Crystal spawns are stored in FillGrid's current
 * level info, not here. ResetWayCells puts the standard material back on grid cells that show the
 * path material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CellController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the controller wakes and after
	/// it is destroyed.
	/// </summary>
	public static	CellController	runtime;
	
	public	Material				standardMaterial;
	public	Material				startMaterial;
	public	Material				finishMaterial;
	public	Material				blockedMaterial;
	public	Material				pathMaterial;
	public	Material				targetMaterial;
	public	Material				simplePlatformMaterial;
	public	Material				splashPlatformMaterial;
	public	Material				ruinsPlatformMaterial;
	
	public bool isNextCellHero;
	public bool isNextCellEnemy;
	public bool isNextCellTarget;
	public bool isNextCellGateBlock;
	public bool isNextCellBarricadeBlock;
	public bool isNextCellCrystal;
	public bool isNextCellKapkanBlock;
	public bool isNextCellPowderBlock;
	public bool isNextCellBigKapkanBlock;
	public bool isNextCellBigPowderBlock;
	
	public bool isDeleteKapkanCellBlocks = false;
	public int freeHeroCellInd;
	
	/// <summary>
	/// Coordinates are stored as (node.x, node.y), and the Remove helpers search by that same pair.
	/// </summary>
	public List<Vector2> heroCells = new List<Vector2>();
	public List<Vector2> heroCells_b = new List<Vector2>();
	public List<Vector2> enemyCells = new List<Vector2>();
	public List<Vector2> targetCells = new List<Vector2>();
	public List<Vector2> trapBlockCells = new List<Vector2>();
	public List<Vector2> gateCells = new List<Vector2>();
	
	public List<int> usedEnemyCells = new List<int>();
	
	public void Awake()
	{
		runtime = this;
		freeHeroCellInd = 0;
	}
	
	void OnDestroy()
	{
		runtime = null;
	}
	
	public void BlockCell(Cell cell, bool isChosen)
	{
		if (isChosen)
		{
			// Flags are checked in the order hero, enemy, target, gate, crystal. If several are
			// set, only the first one found is applied and cleared.
			if (isNextCellHero)
			{
				isNextCellHero = false;
				cell.node.IsHeroCell = true;
				// The same coordinates are dropped from the enemy and target lists, so the cell is
				// listed under one role only.
				RemoveEnemy(cell);
				RemoveTarget(cell);
				heroCells.Add(new Vector2(cell.node.x, cell.node.y));
			}
			else if (isNextCellEnemy)
			{
				isNextCellEnemy = false;
				cell.node.IsEnemyCell = true;
				RemoveHero(cell);
				RemoveTarget(cell);
				enemyCells.Add(new Vector2(cell.node.x, cell.node.y));
			}
			else if (isNextCellTarget)
			{
				isNextCellTarget = false;
				cell.node.IsTargetCell = true;
				RemoveHero(cell);
				RemoveEnemy(cell);
				targetCells.Add(new Vector2(cell.node.x, cell.node.y));
			}
			else if	(!isNextCellGateBlock)
			{
				if	(isNextCellCrystal)
				{
					isNextCellCrystal = false;
					// Choosing a cell that already has a crystal spawn removes it. Otherwise a new
					// spawn is added and labelled with its 1-based position, so the third crystal
					// shows "cry 3".
					if(FillGrid.runtime.curLevelInfo.spawnCrystals.Any(a=>a.cellCoords == new Vector2(cell.node.x, cell.node.y)))
					{
						RemoveSpawnCrystal(cell);
						cell.text.gameObject.SetActive(false);
					}else
					{
						SpawnCrystalInfo crystal = new SpawnCrystalInfo();
						crystal.cellCoords = new Vector2(cell.node.x, cell.node.y);
						
						FillGrid.runtime.curLevelInfo.spawnCrystals.Add(crystal);
						cell.text.gameObject.SetActive(true);
						cell.text.text = "cry " + (FillGrid.runtime.curLevelInfo.spawnCrystals.IndexOf(crystal) + 1);
						cell.text.anchor = TextAnchor.MiddleCenter;
						cell.text.transform.localPosition = new Vector3(0, 2.0f, 0);
				        cell.text.fontStyle = FontStyle.Bold;
				        cell.text.color = Color.red;
					}
				}
				else
				{
					// With no flag set, choosing a cell simply makes it unwalkable.
					cell.node.IsWalkable = false;
				}
			}
			else
			{
				isNextCellGateBlock = false;
				gateCells.Add(new Vector2(cell.node.x, cell.node.y));
			}
		}
		else
		{
			RemoveHero(cell);
			RemoveEnemy(cell);
			RemoveTarget(cell);
			RemoveTrapBlock(cell);
			cell.node.IsWalkable = true;
		}
	}
	
	public Material GetPlatformMaterial(TrapType type)
	{
		// Only these two trap types have a platform material; any other type returns null.
		if (type == TrapType.Base1_0)
			return simplePlatformMaterial;
		if (type == TrapType.Base9_0)
			return splashPlatformMaterial;
		return null;
	}
	
	void RemoveTarget(Cell cell)
	{
		if (targetCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			targetCells.Remove(new Vector2(cell.node.x, cell.node.y));
		}
	}
	
	void RemoveTrapBlock(Cell cell)
	{
		if (trapBlockCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			trapBlockCells.Remove(new Vector2(cell.node.x, cell.node.y));
		}
	}
	
	void RemoveHero(Cell cell)
	{
		if (heroCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			heroCells.Remove(new Vector2(cell.node.x, cell.node.y));
		}
	}
	
	void RemoveEnemy(Cell cell)
	{
		if (enemyCells.Contains(new Vector2(cell.node.x, cell.node.y)))
		{
			enemyCells.Remove(new Vector2(cell.node.x, cell.node.y));
		}
	}
	
	void RemoveSpawnCrystal(Cell cell)
	{
		FillGrid.runtime.curLevelInfo.spawnCrystals.RemoveAll(a=>a.cellCoords.x == cell.node.x && a.cellCoords.y == cell.node.y);
	}
	
	public void SetWayCell(Cell cell)
	{
	}
	
	public void ResetWayCells()
	{
		for (int i = 0; i < FillGrid.runtime.cells.GetLength(0); i++)
		{
			for (int j = 0; j < FillGrid.runtime.cells.GetLength(1); j++)
			{
				// Comparing sharedMaterial avoids making a per-cell material copy just to read it.
				// Cells without the path material are left as they are.
				if (FillGrid.runtime.cells[i, j].renderer.sharedMaterial == pathMaterial)
				{
					FillGrid.runtime.cells[i, j].renderer.material = standardMaterial;
				}
			}
		}
	}
	
	public void SetPathCell(Cell cell)
	{
	}
}
