using System;
using System.Collections.Generic;

/// <summary>
/// The enemies of one wave at one spawn point.
/// </summary>
[Serializable]
public class Packs
{
	public List<Pack> packs = new List<Pack>();

	public Packs()
	{
	}

	public Packs(Packs source)
	{
		foreach (Pack pack in source.packs)
		{
			packs.Add(new Pack(pack));
		}
	}
}
