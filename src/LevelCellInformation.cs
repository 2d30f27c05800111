/*
 * Stores one level's layout as coordinate lists for heroes, enemies, targets and trap blocks, plus
 * the level's cells, gates and barricades. Clone builds an independent copy so a level's layout
 * can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelCellInformation
{
    public int levelNum;
    public List<Vector2> heroCells = new List<Vector2>();
    public List<Vector2> enemyCells = new List<Vector2>();
    public List<Vector2> targetCells = new List<Vector2>();
    public List<Vector2> trapBlockCells = new List<Vector2>();

    public List<GateClass> gates = new List<GateClass>();
    public List<CellClass> cells = new List<CellClass>();
    public List<BarricadeClass> barricades = new List<BarricadeClass>();

    /// <summary>
    /// The Vector2 lists copy element by element, and since Vector2 is a value type the copies are
    /// independent. Cells, gates and barricades each go through their own Clone.
    /// </summary>
    public LevelCellInformation Clone()
    {
        LevelCellInformation clone = new LevelCellInformation();
        clone.levelNum = levelNum;

        clone.heroCells = new List<Vector2>();
        clone.heroCells.AddRange(heroCells);

        clone.enemyCells = new List<Vector2>();
        clone.enemyCells.AddRange(enemyCells);

        clone.targetCells = new List<Vector2>();
        clone.targetCells.AddRange(targetCells);

        clone.trapBlockCells = new List<Vector2>();
        clone.trapBlockCells.AddRange(trapBlockCells);

        clone.cells = new List<CellClass>();
        foreach (CellClass cell in cells)
        {
            clone.cells.Add(cell.Clone());
        }
        // Gates and barricades are added to the lists the new instance's field initializers
        // already created.
        foreach (GateClass gate in gates)
        {
            clone.gates.Add(gate.Clone());
        }
        foreach (BarricadeClass barricade in barricades)
        {
            clone.barricades.Add(barricade.Clone());
        }

        return clone;
    }
}
