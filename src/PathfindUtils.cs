using System.Collections.Generic;
using UnityEngine;

public class PathfindUtils {
	public PathfindUtils()
	{
	}
	/**
	 * Backtrace according to the parent records and return the path.
	 * (the start node, which has no parent, is not included)
	 * @param {Node} node End node
	 * @return {Array.<[x, y]>} the path
	 */
	public static List<Vector2> Backtrace(Node node) {
		// The start node has no parent, so the loop stops before adding it; a lone start node
		// yields an empty path.
		List<Vector2> path = new List<Vector2>();
		while (node.parent != null) {
			path.Add(new Vector2(node.x, node.y));
			node = node.parent;
		}
		// Nodes are collected end-first, so the list is reversed to run from the first step to the
		// end node.
		path.Reverse();
		return path;
	}

	/**
	 * Backtrace from start and end node, and return the path.
	 * (the two root nodes are not included)
	 * @param {Node}
	 * @param {Node}
	 * @return {Array.<[x, y]>}
	 */
	public static List<Vector2> BiBacktrace(Node nodeA, Node nodeB) {
		List<Vector2> pathA = new List<Vector2>(Backtrace(nodeA));
		List<Vector2> pathB = new List<Vector2>(Backtrace(nodeB));
		// Path B runs from its root towards the meeting node, so it is reversed to continue from
		// where path A ends.
		pathB.Reverse();
		pathA.AddRange(pathB);
		return pathA;
	}

	/**
	 * Compute the length of the path.
	 * @param {Array.<[x, y]>} path The path
	 * @return {number} The length of the path
	 */
	public static float PathLength(Vector2[] path) {
		float sum = 0;
		int i, len = path.Length;
		Vector2 coord0, coord1;
		int dx, dy;
		for (i = 1; i < len; ++i) {
			coord0 = path[i - 1];
			coord1 = path[i];
			// Coordinates are cast to int before squaring, so fractional offsets are truncated; a
			// step of (1,1) adds sqrt(2), about 1.414.
			dx = (int)(coord0.x - coord1.x);
			dy = (int)(coord0.y - coord1.y);
			sum += Mathf.Sqrt(dx * dx + dy * dy);
		}
		return sum;
	}

	/**
	 * Given the start and end coordinates, return all the coordinates lying
	 * on the line formed by these coordinates, based on Bresenham's algorithm.
	 * http://en.wikipedia.org/wiki/Bresenham's_line_algorithm#Simplification
	 * @param {Number} x0 Start x coordinate
	 * @param {Number} y0 Start y coordinate
	 * @param {Number} x1 End x coordinate
	 * @param {Number} y1 End y coordinate
	 * @return {Array.<[x, y]>} The coordinates on the line
	 */
	public static List<Vector2> GetLine(int x0, int y0, int x1, int y1) {
		List<Vector2> line = new List<Vector2>();

		int sx, sy, dx, dy, err, e2;
		dx = Mathf.Abs(x1 - x0);
		dy = Mathf.Abs(y1 - y0);

		sx = (x0 < x1) ? 1 : -1;
		sy = (y0 < y1) ? 1 : -1;

		// err tracks the gap between dx and dy; each step moves x, y or both so the line stays
		// within half a cell. From (0,0) to (2,1) it gives (0,0), (1,0), (2,1).
		err = dx - dy;

		while (true) {
			line.Add(new Vector2(x0, y0));

			// The end point is added before this check, so both ends are always in the list and
			// equal ends give one point.
			if (x0 == x1 && y0 == y1) {
				break;
			}

			e2 = 2 * err;
			if (e2 > -dy) {
				err = err - dy;
				x0 = x0 + sx;
			}
			if (e2 < dx) {
				err = err + dx;
				y0 = y0 + sy;
			}
		}

		return line;
	}

	/**
	 * Smoothen the give path.
	 * The original path will not be modified;
	 * a new path will be returned.
	 * @param {PF.Grid} grid
	 * @param {Array.<[x, y]>} path The path
	 * @return {Array.<[x, y]>} The new path
	 */
	public static List<Vector2> SmoothenPath(Grid grid, Vector2[] path) {
		// Needs at least two points, because path[1] is read before the loop.
		int len = path.Length;
		int x0 = (int)path[0].x; // path start x
		int y0 = (int)path[0].y; // path start y
		int x1 = (int)path[len - 1].x; // path end x
		int y1 = (int)path[len - 1].y; // path end y
		int sx, sy; // current start coordinate
		int ex, ey; // current end coordinate
		List<Vector2> newPath = new List<Vector2>();
		int i, j, x, y;
		Vector2 coord;
		List<Vector2> line;
		bool blocked;

		sx = x0;
		sy = y0;
		ex = (int)path[1].x;
		ey = (int)path[1].y;
		newPath.Add(new Vector2(sx, sy));

		for (i = 2; i < len; ++i) {
			coord = path[i];
			x = (int)coord.x;
			y = (int)coord.y;
			// Index 0 of the line is the current start, already kept, so the walkability check
			// begins at 1.
			line = GetLine(sx, sy, x, y);

			blocked = false;
			for (j = 1; j < line.Count; ++j) {
				if (!grid.IsWalkableAt((int)line[j].x, (int)line[j].y)) {
					blocked = true;
					
					// On a blocked line the last point that was reachable in a straight line is
					// kept and becomes the new start, and this point becomes the new end.
					newPath.Add(new Vector2(ex, ey));
					sx = ex;
					sy = ey;
					ex = x;
					ey = y;
					break;
				}
			}
			if (!blocked) {
				ex = x;
				ey = y;
			}
		}

		// The end is always appended, even when it equals the last kept point.
		newPath.Add(new Vector2(x1, y1));

		return newPath;
	}
}
