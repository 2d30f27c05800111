/*
 * Serializable level-layout records: barricades and gates store a position and rotation, and a
 * cell record holds several lists plus groups of kick cells. Each class has a Clone that builds a
 * new instance. CellClass.Clone copies every list into fresh lists and clones each KickCellClass,
 * so editing the copy's lists leaves the original alone. It does not copy source, which stays null
 * on the copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BarricadeClass
{
	public Vector2 coords;
	public float rotation;

	public BarricadeClass Clone()
	{
		BarricadeClass clone = new BarricadeClass();
		clone.coords = coords;
		clone.rotation = rotation;
		return clone;
	}
}

[Serializable]
public class GateClass
{
	public Vector2 coords;
	public bool isClosed;
	public float  rotation;
	public GateClass Clone()
	{
		GateClass clone = new GateClass();
		clone.coords = coords;
		clone.isClosed = isClosed;
		clone.rotation = rotation;
		return clone;
	}
}

[Serializable]
public class CellClass
{
	public object source;
	
    
	public List<bool> cells = new List<bool>();
	public List<int> cellPlatformType = new List<int>();
	public List<bool> cellPlatformVisible = new List<bool>();
	public List<int> cellPlatformVisibleGroup = new List<int>();
	public List<KickCellClass> kickCells = new List<KickCellClass>();
	public CellClass Clone()
	{
		CellClass clone = new CellClass();
		clone.cells = new List<bool>();
		clone.cells.AddRange(cells);
		clone.cellPlatformType = new List<int>();
		clone.cellPlatformType.AddRange(cellPlatformType);
		clone.cellPlatformVisible = new List<bool>();
		clone.cellPlatformVisible.AddRange(cellPlatformVisible);
		clone.cellPlatformVisibleGroup = new List<int>();
		clone.cellPlatformVisibleGroup.AddRange(cellPlatformVisibleGroup);
		clone.kickCells = new List<KickCellClass>();
		// Each kick cell is cloned instead of being added by reference, so the copy owns its own
		// coordinate and type lists.
		foreach (KickCellClass cl in kickCells)
			clone.kickCells.Add(cl.Clone());

		return clone;
	}
	
}

[Serializable]
public class KickCellClass
{
	public List<Vector2> coords = new List<Vector2>();
	public List<int> types = new List<int>();
	public KickCellClass Clone()
	{
		KickCellClass clone = new KickCellClass();
		clone.coords = new List<Vector2>();
		// Vector2 is a struct, so AddRange copies the values themselves.
		clone.coords.AddRange(coords);
		clone.types = new List<int>();
		clone.types.AddRange(types);
		return clone;
	}
}
