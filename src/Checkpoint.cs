/*
 * Holds a serializable snapshot of one level state: level, mode, lives, money and wave, plus lists
 * for traps, gates and spawn crystals. The copy constructor makes new entries through each info
 * type's copy constructor and marks the name with a suffix.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Checkpoint
{
    public string name;
    public int level;
    public LevelModeType mode;
    public int lives;
    public int money;
    public int waveNum;
    public List<CheckpointTrapInfo> traps;
    public List<CheckpointGateInfo> gates;
    public List<CheckpointSpawnCrystalInfo> spawnCrystals;

    /// <summary>
    /// Chaining to this() creates the empty lists that the loops then fill.
    /// </summary>
    public Checkpoint(Checkpoint checkpoint) : this()
    {
        name = checkpoint.name + " (Clone)";
        level = checkpoint.level;
        mode = checkpoint.mode;
        lives = checkpoint.lives;
        money = checkpoint.money;
        waveNum = checkpoint.waveNum;

        foreach (var trapInfo in checkpoint.traps)
        {
            traps.Add(new CheckpointTrapInfo(trapInfo));
        }

        foreach (var gateInfo in checkpoint.gates)
        {
            gates.Add(new CheckpointGateInfo(gateInfo));
        }

        foreach (var spawnCrystalInfo in checkpoint.spawnCrystals)
        {
            spawnCrystals.Add(new CheckpointSpawnCrystalInfo(spawnCrystalInfo));
        }
    }

    /// <summary>
    /// Lists start empty rather than null, so callers can add entries right away.
    /// </summary>
    public Checkpoint()
    {
        traps = new List<CheckpointTrapInfo>();
        spawnCrystals = new List<CheckpointSpawnCrystalInfo>();
        gates = new List<CheckpointGateInfo>();
    }
}
