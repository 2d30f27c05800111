/*
 * Shows or hides the routes enemies would take from each spawn cell to each finish cell.
 * ViewPath(true) clears any routes already shown, runs FillGrid's path search for every start and
 * finish pair, and marks the cells along each result. ViewPath(false) unmarks the stored routes
 * and drops them. Start and finish cells are gathered on the first call and are not gathered
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathViewer
{
	private List<Cell> _startCells;
	private List<Cell> _finishCells;
	
	private bool _isActivate;
	private List<List<Vector2>> _list;
	private float Time;
	bool isFirst=true;
	/// <summary>
	/// Keeps only enemy cells that have a monster respawn and target cells that have a monster
	/// finish.
	/// </summary>
	private void InitViewPath()
	{
		_startCells = new List<Cell>();
		_finishCells = new List<Cell>();
		
		foreach (var enemyCell in CellController.runtime.enemyCells) {
			Cell cell = FillGrid.runtime.grid.GetNodeAt((int)enemyCell.x, (int)enemyCell.y).nodeCell;
			if (cell.monsterRespawn != null)
			{
				_startCells.Add(cell);
			}
		}

		foreach (var targetCell in CellController.runtime.targetCells) {
			Cell cell = FillGrid.runtime.grid.GetNodeAt((int)targetCell.x, (int)targetCell.y).nodeCell;
			if (cell.monsterFinish != null)
			{
				_finishCells.Add(cell);
			}
		}
		_list = new List<List<Vector2>>();


	}

	public void ViewPath(bool isActive)
	{
		if (_startCells == null)
		{
			InitViewPath();
		}
		
		
		_isActivate = isActive;
		

		if (isActive) {
			if (_list != null)
			{
				// Calling with false first unmarks routes still shown from an earlier call, before
				// they are computed again.
				ViewPath(false);
			}
			_list = new List<List<Vector2>>();
			
			for (var index = 0; index < _startCells.Count; index++) {
				Cell start = _startCells[index];
				for (int i = 0; i < _finishCells.Count; i++) {
					Cell end = _finishCells[i];

					// Grid cells are reinitialised before each search, and there is one search per
					// pair, so 2 spawns and 3 finishes give 6 routes.
					FillGrid.runtime.InitCells();
					List<Vector2> jpspath = FillGrid.runtime.jps.FindPath(start.node.x, start.node.y, end.node.x, end.node.y, FillGrid.runtime.grid, "Enemy", false, false, true);
					_list.Add(jpspath);
				}
			}
			
			
			foreach (List<Vector2> path in _list)
			{
				MarkPath(path, isActive);
				
			}

			

		} else {
			if (_list != null) {
				foreach (List<Vector2> path in _list)
			    {
				    MarkPath(path, false);
				}
			}
			
			_list = null;
		}
	}
	public void Animate(float ltime)
	{
		
		
	}
	
	/// <summary>
	/// Marks every node except the final one and turns each toward the next node. The final node
	/// itself is never marked, and a path with fewer than two nodes marks nothing.
	/// </summary>
	private void MarkPath(List<Vector2> path, bool isActive)
	{
		Cell lastCell = null;
		for (int i = 0; i < path.Count-1; i++) {
			
			Vector2 node = path[i];
			Cell cell = FillGrid.runtime.grid.GetNodeAt((int)node.x, (int)node.y).nodeCell;
			cell.ActivatePathView(isActive);
			if (i + 1 > path.Count) continue;
				
				Vector2 nextNode = path[i + 1];

				Transform target = FillGrid.runtime.grid.GetNodeAt((int)nextNode.x, (int)nextNode.y).nodeCell.transform;
				cell.transform.LookAt(target);
				lastCell = cell;
				lastCell.PathView.transform.localScale = new Vector3(0.4f, 0.5f, 0.5f);

		}
		// When shown, the last marked cell becomes the route's end pointer, at full scale with its
		// own material and animation.
		if (lastCell != null && isActive) {
			lastCell.PathView.GetComponent<Renderer>().material = lastCell.lastPathCellMaterial;
			lastCell.PathView.transform.localScale = Vector3.one;
			lastCell.ActivatePathView(true);
			
			Animation lastCellAnimation = lastCell.PathView.GetComponent<Animation>();
			lastCellAnimation.clip = lastCellAnimation.GetClip("PathPointer");
			lastCellAnimation.Play();
		}
	}
}
