/*
 * Holds the board's nodes in an array indexed [y, x] and answers bounds, walkability and neighbor
 * queries. Building it calls FillGrid.runtime.CreateCell for every position, so a FillGrid must
 * have set its runtime reference first; an optional matrix then overrides walkability.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid {

	private Node[,] nodes;
	int width;
	int height;

	public List<Node> blockedNodes = new List<Node>();

	/// <summary>
	/// Leaves nodes null, so lookups on a grid built this way throw.
	/// </summary>
	public Grid() {
	}

	//Create grid
	public Grid(int wid, int hei, bool[,] walkableMatrix = null) {
		width = wid;
		height = hei;

		nodes = BuildCells(wid, hei, walkableMatrix);
	}

	private Node[,] BuildCells(int wid, int hei, bool[,] walkableMatrix = null){
		Node[,] res = new Node[hei, wid];

		for (int i = 0; i < hei; i++)
		{
			for (int j = 0; j < wid; j++)
			{
				res[i, j] = FillGrid.runtime.CreateCell(j, i);
			}
		}
		if (walkableMatrix == null)
			return res;

		if (walkableMatrix.GetLength(0) != hei || walkableMatrix.GetLength(1) != wid)
		{
			Debug.LogError("Matrix size does not fit");
		}

		for (int i = 0; i < hei; i++)
		{
			for (int j = 0; j < wid; j++)
			{
				res[i, j].IsWalkable = walkableMatrix[i, j];
			}
		}

		return res;
	}

	/// <summary>
	/// Returns null instead of throwing for coordinates outside the array.
	/// </summary>
	public Node GetNodeAt(int x, int y) {
		if (x >= nodes.GetLength(1) || y >= nodes.GetLength(0) || x < 0 || y < 0)
			return null;

		return nodes[y, x];
	}

	public bool IsWalkableAt(int x, int y) {
		return isInside(x, y) && nodes[y, x].IsWalkable;
	}

	public bool isInside(int x, int y) {
		return (x >= 0 && x < width) && (y >= 0 && y < height);
	}

	/// <summary>
	/// Unlike IsWalkableAt, this does no bounds check, so coordinates off the board throw.
	/// </summary>
	public void SetWalkableAt(int x, int y, bool isWalkable) {
		nodes[y, x].IsWalkable = isWalkable;
	}

	/// <summary>
	/// Orthogonal neighbors are added in the order y-1, x+1, y+1, x-1. A diagonal is allowed by
	/// either adjacent side in the lenient mode, needs both sides with dontCrossCorners, and
	/// ignores the sides with allowThroughClosed. For example, with only the y-1 side walkable, the
	/// (x-1, y-1) diagonal passes only in the lenient and through-closed modes, and only if it is
	/// walkable itself.
	/// </summary>
	public List<Node> GetNeighboors(Node node, bool allowDiagonal, bool dontCrossCorners, bool allowThroughClosed) {
		int x = node.x;
		int y = node.y;

		List<Node> neighbors = new List<Node>();

		var s0 = false;
		var s1 = false;
		var s2 = false;
		var s3 = false;
		var d0 = false;
		var d1 = false;
		var d2 = false;
		var d3 = false;

		if (IsWalkableAt(x, y - 1)) {
			neighbors.Add(nodes[y - 1, x]);
			s0 = true;
		}
		if (IsWalkableAt(x + 1, y)) {
			neighbors.Add(nodes[y, x + 1]);
			s1 = true;
		}
		if (IsWalkableAt(x, y + 1)) {
			neighbors.Add(nodes[y + 1, x]);
		    s2 = true;
		}
		if (IsWalkableAt(x - 1, y)) {
			neighbors.Add(nodes[y, x - 1]);
			s3 = true;
		}

		if (!allowDiagonal)
			return neighbors;

		if (allowThroughClosed) {
			d0 = true;
			d1 = true;
			d2 = true;
			d3 = true;
		}
		else if (dontCrossCorners) {
			d0 = s3 && s0;
			d1 = s0 && s1;
			d2 = s1 && s2;
			d3 = s2 && s3;
		}
		else {
			d0 = s3 || s0;
			d1 = s0 || s1;
			d2 = s1 || s2;
			d3 = s2 || s3;
		}

		if (d0 && IsWalkableAt(x - 1, y - 1)) {
			neighbors.Add(nodes[y - 1, x - 1]);
		}
		if (d1 && IsWalkableAt(x + 1, y - 1)) {
			neighbors.Add(nodes[y - 1, x + 1]);
		}
		if (d2 && IsWalkableAt(x + 1, y + 1)) {
			neighbors.Add(nodes[y + 1, x + 1]);
		}
		if (d3 && IsWalkableAt(x - 1, y + 1)) {
			neighbors.Add(nodes[y + 1, x - 1]);
		}

		return neighbors;
	}
}
