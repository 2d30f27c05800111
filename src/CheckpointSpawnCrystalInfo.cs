/// <summary>
/// Serializable snapshot of a spawn crystal's timer, spawn count, lifetime, health and grid cell,
/// which SpawnCrystal.Start reads back when a checkpoint is selected.
/// </summary>
[System.Serializable]
public class CheckpointSpawnCrystalInfo
{
    public CheckpointSpawnCrystalInfo()
    {
        cellCoords = UnityEngine.Vector2.one * -1;
    }

    //спавн
    public float curSpawnDelay;
    public float delayCounter;
    public int spawnedMobsCount;
    //различные статусы
    public float totalTimeSinceCreate;

    public float health;

    public UnityEngine.Vector2 cellCoords;

    /// <summary>
    /// The chained parameterless constructor runs first and sets cellCoords to (-1,-1), but every
    /// field, cellCoords included, is then overwritten from the source.
    /// </summary>
    public CheckpointSpawnCrystalInfo(CheckpointSpawnCrystalInfo info)
        : this()
    {
        curSpawnDelay = info.curSpawnDelay;
        delayCounter = info.delayCounter;
        spawnedMobsCount = info.spawnedMobsCount;
        totalTimeSinceCreate = info.totalTimeSinceCreate;
        health = info.health;
        cellCoords = info.cellCoords;
    }
}
