/*
 * A wave's start delay, packs and point numbers, with a copy constructor that builds new lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class Wave
{
	public float delayWave;

	public List<Packs> packs = new List<Packs>();

	public List<int> pointNumbers;

	public Wave()
	{
		packs = new List<Packs>();
		pointNumbers = new List<int>();
	}

	/// <summary>
	/// Each pack is copied through Packs' own constructor, and the point numbers are copied into a
	/// new list. A null source or the wave itself leaves the empty defaults.
	/// </summary>
	public Wave(Wave wave)
		: this()
	{
		if (wave != null && wave != this)
		{
			delayWave = wave.delayWave;
			foreach (Packs pack in wave.packs)
			{
				packs.Add(new Packs(pack));
			}
			pointNumbers.AddRange(wave.pointNumbers);
		}
	}
}
