/*
 * Nine compass-style positions in row order, from top-left to bottom-right.
 */
using UnityEngine;

public enum SpawnDirection
{
	TopLeft,
	Top,
	TopRight,
	Left,
	Center,
	Right,
	BottomLeft,
	Bottom,
	BottomRight
}
