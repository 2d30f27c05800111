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
    /// Deep copy: new lists for every field, and cells, gates and barricades are cloned one at a
    /// time, so editing the copy leaves this layout unchanged.
    /// </summary>
    public LevelCellInformation Clone()
    {
        LevelCellInformation info2 = new LevelCellInformation();
        info2.levelNum = levelNum;

        // Vector2 is a value type, so AddRange alone gives independent coordinates.
        info2.heroCells = new List<Vector2>();
        info2.heroCells.AddRange(heroCells);

        info2.enemyCells = new List<Vector2>();
        info2.enemyCells.AddRange(enemyCells);

        info2.targetCells = new List<Vector2>();
        info2.targetCells.AddRange(targetCells);

        info2.trapBlockCells = new List<Vector2>();
        info2.trapBlockCells.AddRange(trapBlockCells);

        info2.cells = new List<CellClass>();
        foreach (CellClass cell in cells)
        {
            info2.cells.Add(cell.Clone());
        }
        // gates and barricades keep the empty lists set by the field initialisers and are filled
        // here.
        foreach (GateClass gate in gates)
        {
            info2.gates.Add(gate.Clone());
        }
        foreach (BarricadeClass barricade in barricades)
        {
            info2.barricades.Add(barricade.Clone());
        }

        return info2;
    }
}
