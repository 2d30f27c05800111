using System;

/// <summary>
/// One enemy of a wave at a spawn point, released delayPack seconds after the wave starts.
/// </summary>
[Serializable]
public class Pack
{
	public float delayPack;
	public Enemies enemyType;

	public Pack()
	{
	}

	public Pack(Pack pack)
	{
		delayPack = pack.delayPack;
		enemyType = pack.enemyType;
	}
}
