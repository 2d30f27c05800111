/*
 * Finds a grid path for one unit with jump point search. The public FindPath overloads all lead
 * into the ref-bool overload, which seeds the start node and runs the private loop. That loop pops
 * nodes until it reaches the end node, then backtraces through parents; otherwise it calls
 * IdentifySuccessors, which prunes neighbours with FindNeighbors and follows each one with the
 * recursive Jump. The grid, heap, start and end nodes and the diagonal flag are kept in fields, so
 * an instance runs one search at a time. Around each search, blocked nodes of the shared runtime
 * grid are unblocked according to the unit kind and re-blocked afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JumpPointSearch {
	/// <summary>
	/// Takes absolute x and y distances to the end node and returns the estimate stored in a node's
	/// h.
	/// </summary>
	public delegate float HeuristicDelegate(float dx, float dy);

	// heuristic to use
	HeuristicDelegate heuristic;

	// Internal variables
	private Grid curGrid;
	/// <summary>
	/// Open set ordered by CMP on f; a new heap is built for every search pass.
	/// </summary>
	private Heap openList;
	/// <summary>
	/// Set at the start of each search; Jump and the search loop compare nodes with endNode by
	/// reference.
	/// </summary>
	private Node startNode, endNode;
	/// <summary>
	/// False only for the "Enemy" layer; then straight runs in Jump stop after one step and
	/// IdentifySuccessors drops jump points that differ from the node in both x and y.
	/// </summary>
	private bool allowDiagonal;

	/// <summary>
	/// Marker x-coordinate that Jump returns when no jump point exists; callers test jumpPoint.x
	/// against it.
	/// </summary>
	private int NULL = -1111111;
	
	public JumpPointSearch() : base() {
		// set the heuristic to use
		heuristic = Heuristic.Manhattan;
	}
	
	// compare functions for our heap
	public int CMP(Node nodeA, Node nodeB) {
		// Only equal f values compare as equal in the heap.
		return nodeA.f < nodeB.f ? -1 : (nodeA.f > nodeB.f ? 1 : 0);
	}
	
	/// <summary>
	/// Overload for a MovingTurret: takes its layer name, flying flag and enemy flag, and writes
	/// the canAttackWalls result back to the turret.
	/// </summary>
	public List<Vector2> FindPath(int startX, int startY, int endX, int endY, Grid grid, ref MovingTurret turret) {
		bool canAttackWalls = turret.canAttackWalls;
		List<Vector2> path = FindPath(
			startX,
			startY,
			endX,
			endY,
			grid,
			LayerMask.LayerToName(turret.gameObject.layer),
			turret.moveObject.isCanFly,
			ref canAttackWalls,
			turret.isEnemy
		);
		turret.canAttackWalls = canAttackWalls;

		return path;
	}
	
	/// <summary>
	/// canAttackWalls is passed by value here, so the result the search writes into it does not
	/// reach the caller.
	/// </summary>
	public List<Vector2> FindPath(
		int startX, int startY, int endX, int endY, Grid grid,
		string layerName, bool isCanFly, bool canAttackWalls, bool isEnemy) {
		return FindPath(
			startX, startY, endX, endY, 
			grid,
			layerName,
			isCanFly, ref canAttackWalls,
			isEnemy
		);
	}
	
	/// <summary>
	/// Returns an empty list, not null, when no pass finds a path. canAttackWalls becomes false if
	/// the first pass succeeds or no pass does, and true only when the gate pass succeeds for the
	/// "Enemy" layer; in other cases it keeps its input value.
	/// </summary>
	public List<Vector2> FindPath(
		int startX, int startY, int endX, int endY, Grid grid,
		string layerName, bool isCanFly, ref bool canAttackWalls, bool isEnemy) {

		allowDiagonal = layerName != "Enemy";

		// Seed the open set with the start node at zero cost and mark it opened.
		openList = new Heap(CMP);
		startNode = grid.GetNodeAt(startX, startY);
		endNode = grid.GetNodeAt(endX, endY);
		curGrid = grid;
		startNode.g = 0;
		startNode.f = 0;
		openList.Push(startNode);
		startNode.opened = true;

		List<Vector2> path;
		// Heroes pass through gates: only blocked nodes whose trap has a Gate component are
		// unblocked. shouldFireEventWalkableChanged is cleared around each IsBlocked write and set
		// again afterwards.
		if (layerName == "Hero") {
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				if (node.nodeCell.trap.GetComponent<Gate>() == null) {
					continue;
				}
				node.shouldFireEventWalkableChanged = false;
				node.IsBlocked = false;
				node.shouldFireEventWalkableChanged = true;
			}
		} else if (isCanFly) {
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				node.shouldFireEventWalkableChanged = false;
				node.IsBlocked = false;
				node.shouldFireEventWalkableChanged = true;
			}
		}

		path = FindPath();

		// Re-blocks the same nodes as above, using the same hero and flying conditions.
		if (layerName == "Hero") {
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				if (node.nodeCell.trap.GetComponent<Gate>() == null) {
					continue;
				}
				node.shouldFireEventWalkableChanged = false;
				node.IsBlocked = true;
				node.shouldFireEventWalkableChanged = true;
			}
		} else if (isCanFly) {
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				node.shouldFireEventWalkableChanged = false;
				node.IsBlocked = true;
				node.shouldFireEventWalkableChanged = true;
			}
		}

		// A path found without opening gates needs no wall attack.
		if(path != null) {
			canAttackWalls = false;
			return path;
		}
		
		// Second pass: open gate nodes and search again. For non-enemy units, a gate that is
		// itself the destination stays blocked.
		if(FillGrid.runtime.grid.blockedNodes.Count != 0) {
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				if (node.nodeCell.trap.GetComponent<Gate>() != null) {
					if (isEnemy || node.nodeCell.node != FillGrid.runtime.grid.GetNodeAt(endX, endY)) {
						node.shouldFireEventWalkableChanged = false;
						node.IsBlocked = false;
						node.shouldFireEventWalkableChanged = true;
					}
				}
			}
			// The heap is rebuilt and the start node seeded again after InitCells, before the
			// retry.
			FillGrid.runtime.InitCells();
			openList = new Heap(CMP);
			openList.Push(startNode);
			startNode.g = 0;
			startNode.f = 0;
			startNode.opened = true;
			
			path = FindPath();

			// Re-blocks every node in blockedNodes, not only the gates opened above.
			foreach (Node node in FillGrid.runtime.grid.blockedNodes) {
				node.shouldFireEventWalkableChanged = false;
				node.IsBlocked = true;
				node.shouldFireEventWalkableChanged = true;
			}
		}
		
		if (path == null) {
			canAttackWalls = false;
			return new List<Vector2>();
		}
		// Only the Enemy layer reports that its path relies on opened gates.
		if (layerName == "Enemy") {
			canAttackWalls = true;
		}
		return path;
	}
	
	/// <summary>
	/// Marks each popped node closed and returns the backtraced path on reaching endNode; returns
	/// null once the open set is empty.
	/// </summary>
	private List<Vector2> FindPath() {
		while (!this.openList.Empty()) {
			Node node = this.openList.Pop();
			node.closed = true;
			
			if (node == endNode) {
				return PathfindUtils.Backtrace(endNode);
			}
			
			this.IdentifySuccessors(node);
		}
		return null;
	}
	
	/// <summary>
	/// For each pruned neighbour it jumps in that direction and relaxes the node reached. g grows
	/// by the Euclidian value of the x and y offsets between node and jump point.
	/// </summary>
	private void IdentifySuccessors(Node node) {
		int endX = endNode.x;
		int endY = endNode.y;
		
		int nodeX = node.x;
		int nodeY = node.y;
		
		List<Vector2> neighbors = this.FindNeighbors(node);
		for(int i=0; i<neighbors.Count; i++) {
			Vector2 currPoint = neighbors[i];
			
			Vector2 jumpPoint = this.Jump((int)currPoint.x, (int)currPoint.y, nodeX, nodeY);
			// Without diagonal movement, jump points off the node's row and column are skipped.
			if(!allowDiagonal && jumpPoint.x != nodeX && jumpPoint.y != nodeY) {
				continue;
			}
			
			if(jumpPoint.x != NULL) {
				int jumpX	= (int)jumpPoint.x;
				int jumpY	= (int)jumpPoint.y;
				
				Node jumpNode = curGrid.GetNodeAt(jumpX, jumpY);
				
				if(jumpNode.closed) {
					continue;
				}
				
				float d = Heuristic.Euclidian(Mathf.Abs(jumpX-nodeX), Mathf.Abs(jumpY-nodeY));
				float ng = node.g + d;
				
				// Update a node when it is seen for the first time or a cheaper g is found; an
				// already open node is repositioned with UpdateItem.
				if(!jumpNode.opened || ng < jumpNode.g) {
					jumpNode.g = ng;
					// A non-zero h is kept as it is; only a zero h is computed from the heuristic
					// against the end node.
					jumpNode.h = jumpNode.h != 0 ? jumpNode.h : heuristic(Mathf.Abs(jumpX-endX), Mathf.Abs(jumpY-endY));
					jumpNode.f = jumpNode.g + jumpNode.h;
					jumpNode.parent = node;
					
					if (!jumpNode.opened) {
						openList.Push(jumpNode);
						jumpNode.opened = true;
					} else {
						openList.UpdateItem(jumpNode);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Steps from parent (px,py) to (x,y) and keeps moving in the same direction. It returns the
	/// marker at a blocked or missing cell, and returns the cell itself at the end node or where a
	/// forced neighbour appears. Recursion depth grows with the length of the run.
	/// </summary>
	private Vector2 Jump(int x, int y, int px, int py) {
		int dx = x - px;
		int dy = y - py;
		Vector2 n, m;
		
		Node node = curGrid.GetNodeAt(x, y);
		
		if(node == null || !node.IsWalkable) {
			return new Vector2(NULL, 0); // invalid jump point
		}
		
		if(curGrid.GetNodeAt(x, y) == endNode) {
			return new Vector2(x, y); // found exit
		}
		
		// On a diagonal, a forced neighbour is a cell diagonally behind that is open while the
		// orthogonal cell beside it is blocked.
		if(dx != 0 && dy != 0) { // if we're moving diagonally
			if ((curGrid.IsWalkableAt(x - dx, y + dy) && !curGrid.IsWalkableAt(x - dx, y)) ||  // we have a path to the left
				(curGrid.IsWalkableAt(x + dx, y - dy) && !curGrid.IsWalkableAt(x, y - dy))) {  // we have a path to the bottom
				return new Vector2(x, y);
			}
		} else if(dx != 0) { // if we're moving horizontal
			if(allowDiagonal) {
				if ((curGrid.IsWalkableAt(x + dx, y + 1) && !curGrid.IsWalkableAt(x, y + 1)) ||  // there's a path at the top
					(curGrid.IsWalkableAt(x + dx, y - 1) && !curGrid.IsWalkableAt(x, y - 1))) {	// there's a path at the bottom
					return new Vector2(x, y);
				}
			} else {
				if (curGrid.IsWalkableAt(x + 1, y) ||  // we have a path to the right
					curGrid.IsWalkableAt(x - 1, y)) {  // we have a path to the left
					return new Vector2(x, y);
				}
			}
		} else {
			if(allowDiagonal) {
				if ((curGrid.IsWalkableAt(x + 1, y + dy) && !curGrid.IsWalkableAt(x + 1, y)) ||  // there's a path to the right
					(curGrid.IsWalkableAt(x - 1, y + dy) && !curGrid.IsWalkableAt(x - 1, y))) { // there's a path to the left
					return new Vector2(x, y);
				}
			} else {
				if (curGrid.IsWalkableAt(x, y + 1) ||  // we have a path to the upper
					curGrid.IsWalkableAt(x, y - 1)) {  // we have a path to the down
					return new Vector2(x, y);
				}
			}
		}
		
		// if we are moving diagonally
		if(dx != 0 && dy != 0) {
			// Probes straight along each axis; if either probe finds a jump point, this cell
			// becomes one so the path can turn here.
			n = this.Jump(x + dx, y, x, y);
			m = this.Jump(x, y + dy, x, y);
			
			if(n.x != NULL || m.x != NULL) {
				return new Vector2(x, y);
			}
		}
		
		// On a straight step, one of the two checks is the current cell, which is already known to
		// be walkable, so the run always continues. On a diagonal step it stops only when both
		// orthogonal cells are blocked. Without diagonals, a straight step that found no forced
		// neighbour returns the marker.
		if(allowDiagonal) {
			if (curGrid.IsWalkableAt(x + dx, y) || curGrid.IsWalkableAt(x, y + dy)) {
				return this.Jump(x + dx, y + dy, x, y);
			} else {
				return new Vector2(NULL, 0); // invalid jump point
			}
		} else {
			return new Vector2(NULL, 0); // invalid jump point
		}
	}
	
	/// <summary>
	/// A node with a parent gets only the cells in its direction of travel plus forced ones; the
	/// start node, which has no parent, gets every neighbour the grid reports.
	/// </summary>
	public List<Vector2> FindNeighbors(Node node) {
		// Returns empty when no search has set curGrid yet.
		if(this.curGrid == null) {
			return new List<Vector2>();
		}
		
		Node parent = node.parent;
		int x = node.x;
		int y = node.y;

		List<Vector2> neighbors = new List<Vector2>();
		if(parent != null) {
			int px	= parent.x;
			int py	= parent.y;
			
			// Reduces the offset to -1, 0 or 1; the Max with 1 avoids division by zero. Example:
			// parent (2,5) and node (6,5) give dx = 4/4 = 1 and dy = 0/1 = 0.
			int dx = (x - px) / Math.Max(Mathf.Abs(x - px), 1);
			int dy = (y - py) / Math.Max(Mathf.Abs(y - py), 1);
			
			if(dx != 0 && dy != 0) { // if we are moving diagonally
				if (curGrid.IsWalkableAt(x, y + dy)) {
					neighbors.Add(new Vector2(x, y + dy));  // VERTICAL
				}
				if (curGrid.IsWalkableAt(x + dx, y)) {
					neighbors.Add(new Vector2(x + dx, y));  // HORIZONTAL
				}
				if (curGrid.IsWalkableAt(x, y + dy) || curGrid.IsWalkableAt(x + dx, y)) {
					neighbors.Add(new Vector2(x + dx, y + dy));  // BLOCK
				}
				if (curGrid.IsWalkableAt(x - dx, y) || curGrid.IsWalkableAt(x, y + dy)) {
					neighbors.Add(new Vector2(x - dx, y + dy));  // BLOCK
				}
				if (curGrid.IsWalkableAt(x, y - dy) || curGrid.IsWalkableAt(x + dx, y)) {
					neighbors.Add(new Vector2(x + dx, y - dy));  // BLOCK
				}
			} else if(dx == 0) { // moving vertically
				if (curGrid.IsWalkableAt(x, y + dy)) {
					if (curGrid.IsWalkableAt(x, y + dy)) {
						neighbors.Add(new Vector2(x, y + dy));  // VERTICAL
					}
					
					// A blocked side cell forces the diagonal cell ahead of it.
					if (!curGrid.IsWalkableAt(x + 1, y)) {
						neighbors.Add(new Vector2(x + 1, y + dy));  // RIGHT
					}
					
					if (!curGrid.IsWalkableAt(x - 1, y)) {
						neighbors.Add(new Vector2(x - 1, y + dy));  // LEFT
					}
				}
				
				// Without diagonals, open side cells are added directly.
				if(!this.allowDiagonal) {
					if (curGrid.IsWalkableAt(x + 1, y)) {
						neighbors.Add(new Vector2(x + 1, y));	// RIGHT
					}
					
					if (curGrid.IsWalkableAt(x - 1, y)) {
						neighbors.Add(new Vector2(x - 1, y));	// LEFT
					}
				}
			} else { // moving laterally
				if (curGrid.IsWalkableAt(x + dx, y)) {
					if (curGrid.IsWalkableAt(x + dx, y)) {
						neighbors.Add(new Vector2(x + dx, y)); // HORIZONTAL
					}
					
					if (!curGrid.IsWalkableAt(x, y + 1)) {
						neighbors.Add(new Vector2(x + dx, y + 1));	// UP
					}
					
					if (!curGrid.IsWalkableAt(x, y - 1)) {
						neighbors.Add(new Vector2(x + dx, y - 1));  // DOWN
					}
				}
				if(!this.allowDiagonal) {
					if (curGrid.IsWalkableAt(x, y + 1)) {
						neighbors.Add(new Vector2(x, y + 1));  // UP
					}
					if (curGrid.IsWalkableAt(x, y - 1)) {
						neighbors.Add(new Vector2(x, y - 1));  // DOWN
					}
				}
			}
		} else {
			// Converts the grid's neighbour nodes into coordinates.
			List<Node> tmpResult = this.curGrid.GetNeighboors(node, true, true, true);
			
			for(int i = 0, l = tmpResult.Count; i < l; i++) {
				Node resultNode = tmpResult[i];
				neighbors.Add(new Vector2(resultNode.x, resultNode.y));
			}
		}
		
		return neighbors;
	}

}
