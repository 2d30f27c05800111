/*
 * A trap that attacks, then throws each living non-Hero unit in range onto its cell's Base kick
 * cell. The static ShowCells and HideCells highlight the candidate landing cells, which lie
 * kickDist steps from a trap cell along the four grid axes. Candidates are computed once per cell
 * and cached in its kickCells and kickTypes lists. The shared static kickDist is read from a
 * placed KickTrap the first time it is zero. ShowCells raises and reveals the cells and sets
 * TouchHandler's isChooseKickCell, which HideCells checks before lowering and hiding them.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class KickTrap : BaseTrap
{
	public static Cell curTrapCell;
	public int kickDistance;
	[HideInInspector]
	public Cell targetCell;//ячейка на которую необходимо кинуть
	
	public static int kickDist = 0;
	
	protected override void Start()
	{
		base.Start();
	}
	
	void AttackKick()
	{
		Attack();
		Kick();
	}
	
	void Kick()
	{
		// The trap cell's kickTypes must contain a Base entry, because the landing cell is the
		// kickCells entry at that same index.
		targetCell = curCell.kickCells[curCell.kickTypes.IndexOf(KickTypes.Base)];
		
		for (int i = 0; i < turretsInRange.Count; i++)
		{
			if (turretsInRange[i] != null && LayerMask.LayerToName(turretsInRange[i].gameObject.layer) != "Hero")
			{
				if (turretsInRange[i].isDead)
				{
					continue;
				}
				turretsInRange[i].Throw(targetCell);
				turretsInRange[i].collider.enabled = false;
			}
		}
	}
	
	public static void ShowCells(Cell trapCell, bool shouldShowMenu = true)
	{
		curTrapCell = trapCell;
		
		if(kickDist == 0)
		{
			// If several KickTraps are placed, the last one found sets the distance.
			var allTraps = TrapKeeper.runtime.GetListOfTurret(TrapType.All);
			for(int i=0; i<allTraps.Count; i++)
			{
				KickTrap curTrap =  allTraps[i].GetComponent<KickTrap>();
				if(curTrap != null)
				{
					kickDist = curTrap.kickDistance;
				}
			}
		}
		
		if (curTrapCell.kickCells == null || curTrapCell.kickCells.Count == 0)
		{
			Cell curCell;
			int j = 0;//индекс массива ячеек типа
			// Cases 0 to 3 give offsets +x, -x, +y and -y. With kickDist 2 and the trap at (5,5),
			// the candidates are (7,5), (3,5), (5,7) and (5,3), skipping any that are off the grid
			// or unwalkable.
			for (int i = 0; i < 4; i++)
			{
				int x = 0;
				int z = 0;
				switch (i)
				{
				case 0: x = kickDist; break;
				case 1: x = -kickDist; break;
				case 2: z = kickDist; break;
				case 3: z = -kickDist; break;
				}
				Node node = FillGrid.runtime.grid.GetNodeAt(trapCell.node.x + x, trapCell.node.y + z);
				
				if(node == null) continue;
				curCell = node.nodeCell;
				if (curCell.node.IsWalkable)
				{
					if (curTrapCell.kickCells == null)
					{
						curTrapCell.kickCells = new List<Cell>();
					}
					
					if (!curTrapCell.kickCells.Contains(curCell))
					{
						curTrapCell.kickCells.Add(curCell);
						// New candidates start as Open. Only kickCells is created here, so
						// kickTypes must already exist.
						curTrapCell.kickTypes.Add(KickTypes.Open);
					}
					
					// j counts only walkable candidates, which keeps it aligned with the kickCells
					// entries added in this pass.
					if (curTrapCell.kickTypes.Count > j)
					{
						// Colour code: Base uses the start material, Open the path material and
						// Closed the target material.
						switch (curTrapCell.kickTypes[j])
						{
						case KickTypes.Base:
							curCell.renderer.material = CellController.runtime.startMaterial;
							break;
						case KickTypes.Open:
							curCell.renderer.material = CellController.runtime.pathMaterial;
							break;
						case KickTypes.Closed:
							curCell.renderer.material = CellController.runtime.targetMaterial;
							break;
						}
					}
					j++;
				}
			}
		}
		else
		{
			for (int i = 0; i < curTrapCell.kickCells.Count; i++)
			{
				switch (curTrapCell.kickTypes[i])
				{
				case KickTypes.Base:
					curTrapCell.kickCells[i].renderer.material = CellController.runtime.startMaterial;
					break;
				case KickTypes.Open:
					curTrapCell.kickCells[i].renderer.material = CellController.runtime.pathMaterial;
					break;
				case KickTypes.Closed:
					curTrapCell.kickCells[i].renderer.material = CellController.runtime.targetMaterial;
					break;
				}
			}
		}
		
		for (int i = 0; i < curTrapCell.kickCells.Count; i++)
		{
			// Cells are raised 0.2 while shown, and HideCells lowers them by the same amount, so
			// the two calls must stay paired.
			curTrapCell.kickCells[i].transform.position += new Vector3(0, 0.2f, 0);
			curTrapCell.kickCells[i].renderer.enabled = true;
		}
		
		TouchHandler.runtime.isChooseKickCell = true;
		if(shouldShowMenu)
			GameWindow.runtime.OpenPlatformMenu(curTrapCell);
	}
	
	public static void HideCells()
	{
		// Without this guard, a second HideCells would lower the cells twice.
		if (!TouchHandler.runtime.isChooseKickCell)
		{
			return;
		}
		
		if (curTrapCell != null && curTrapCell.kickCells != null && curTrapCell.kickCells.Count != 0)
		{
			for (int i = 0; i < curTrapCell.kickCells.Count; i++)
			{
				curTrapCell.kickCells[i].renderer.material = CellController.runtime.standardMaterial;
				curTrapCell.kickCells[i].transform.position -= new Vector3(0, 0.2f, 0);
				curTrapCell.kickCells[i].renderer.enabled = false;
			}
		}
		
		TouchHandler.runtime.isChooseKickCell = false;
	}
}
