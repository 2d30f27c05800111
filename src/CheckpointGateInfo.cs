/// <summary>
/// Serializable snapshot of one gate's grid cell, closed and activated flags and health, with a
/// copy constructor that copies the fields one by one.
/// </summary>
[System.Serializable]
public class CheckpointGateInfo
{
    public CheckpointGateInfo(CheckpointGateInfo info)
    {
        cellCoords = new UnityEngine.Vector2(info.cellCoords.x, info.cellCoords.y);
        isClosed = info.isClosed;
        wasActivated = info.wasActivated;
        hp = info.hp;
    }
    public CheckpointGateInfo()
    {
        // Vector3.one * -1 is (-1,-1,-1); assigning it to the Vector2 field drops z, so a new
        // instance starts at cell (-1,-1).
        cellCoords = UnityEngine.Vector3.one * -1;
    }

    public UnityEngine.Vector2 cellCoords;
    public bool isClosed;
    public bool wasActivated;
    public float hp;
}
