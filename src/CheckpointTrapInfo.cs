/*
 * Records one trap's saved state. The copy constructor builds a new coordinate vector instead of
 * sharing the source's.
 */
using System;
using UnityEngine;

[Serializable]
public class CheckpointTrapInfo
{
    public int trapIndex;
    public Vector2 cellCoords;
    public bool isBroken;
    public bool wasActivated;
    public float hp;

    public CheckpointTrapInfo(CheckpointTrapInfo info)
    {
        trapIndex = info.trapIndex;
        cellCoords = new Vector2(info.cellCoords.x, info.cellCoords.y);
        isBroken = info.isBroken;
        wasActivated = info.wasActivated;
        hp = info.hp;
    }

    public CheckpointTrapInfo()
    {
        // Defaults are -1 rather than zero; createCheckpoint overwrites both.
        trapIndex = -1;
        cellCoords = Vector2.one * -1;
    }
}
