/*
 * A serializable grid node that pairs a Cell with grid coordinates, per-search bookkeeping
 * (parent, f, g, h, opened, closed) and flags for walking, flying, blocking and special cells.
 * Each flag setter recolors the linked cell with a material from CellController.runtime. Changes
 * to walkability or flyability are announced through event_IsWalkableChanged.
 */
using UnityEngine;

[System.Serializable]
public class Node
{
    public Node parent;
    public Cell nodeCell;

    public int x;
    public int y;

    public float f;
    public float g;
    public float h;

    public bool opened = false;
    public bool closed = false;

    private bool isBlocked = false;
    private bool isHeroCell = false;
    private bool isTargetCell = false;
    private bool isEnemyCell = false;
    private bool isWalkable = true;
    private bool isFlyable = true;

    public bool shouldFireEventWalkableChanged = true;

    public event Delegate_ValueChanged<bool> event_IsWalkableChanged;

    /// <summary>
    /// Only the search bookkeeping is cleared before a new search; coordinates, the cell link and
    /// the walk, fly and special-cell flags are kept.
    /// </summary>
    public void Init()
    {
        this.f = 0;
        this.g = 0;
        this.h = 0;
        this.opened = false;
        this.closed = false;
        this.parent = null;
    }

    public bool IsWalkable
    {
        get { return isWalkable; }
        set
        {
            // The event fires only on a real change and only while shouldFireEventWalkableChanged
            // is true, and it fires before the field is updated.
            if (isWalkable != value)
            {
                if (event_IsWalkableChanged != null && shouldFireEventWalkableChanged)
                {
                    event_IsWalkableChanged(value);
                }
            }

            isWalkable = value;

            // The material is reapplied on every assignment, even an unchanged one, and is skipped
            // when no CellController exists.
            if (isWalkable)
            {
                if (CellController.runtime != null)
                {
                    nodeCell.renderer.material = CellController.runtime.standardMaterial;
                }
            }
            else
            {
                if (CellController.runtime != null)
                {
                    nodeCell.renderer.material = CellController.runtime.blockedMaterial;
                }
            }
        }
    }

    public bool IsFlyable
    {
        get { return isFlyable; }
        set
        {
            // Flyability raises the same walkable-changed event, and here
            // shouldFireEventWalkableChanged is not checked.
            if (isFlyable != value)
            {
                if (event_IsWalkableChanged != null)
                {
                    event_IsWalkableChanged(value);
                }
            }

            isFlyable = value;

            if (isFlyable)
            {
                if (CellController.runtime != null)
                {
                    nodeCell.renderer.material = CellController.runtime.standardMaterial;
                }
            }
            else
            {
                if (CellController.runtime != null)
                {
                    nodeCell.renderer.material = CellController.runtime.blockedMaterial;
                }
            }
        }
    }

    public bool IsBlocked
    {
        get { return isBlocked; }
        // Setting blocked to true sets IsWalkable to false, so it repaints the cell and can raise
        // the walkable event.
        set { isBlocked = value; IsWalkable = !value; }
    }

    public bool IsHeroCell
    {
        get { return isHeroCell; }
        set
        {
            // The special-cell setters read CellController.runtime with no null check. Setting one
            // to false restores the standard material even when the node is unwalkable.
            isHeroCell = value;
            if (isHeroCell)
            {
                nodeCell.renderer.material = CellController.runtime.finishMaterial;
            }
            else
            {
                nodeCell.renderer.material = CellController.runtime.standardMaterial;
            }
        }
    }

    public bool IsEnemyCell
    {
        get { return isEnemyCell; }
        set
        {
            isEnemyCell = value;
            if (isEnemyCell)
            {
                nodeCell.renderer.material = CellController.runtime.startMaterial;
            }
            else
            {
                nodeCell.renderer.material = CellController.runtime.standardMaterial;
            }
        }
    }

    public bool IsTargetCell
    {
        get { return isTargetCell; }
        set
        {
            isTargetCell = value;
            if (isTargetCell)
            {
                nodeCell.renderer.material = CellController.runtime.targetMaterial;
            }
            else
            {
                nodeCell.renderer.material = CellController.runtime.standardMaterial;
            }
        }
    }
}
