/*
 * Serializable settings for one enemy spawn crystal: its cell, enemy type, starting wave and
 * delay, speed-up count and amount, minimum delay, spawn direction and start time, with a copy
 * constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnCrystalInfo
{
	public Vector2 cellCoords;
	public Enemies enemy;
	public int startWave;
	public float startDelay;
	public int mobCountToSpeedUp;
	public float speedUp;
	public float minDelay;
	public SpawnDirection direction;

	public float startWorkTime;

	public SpawnCrystalInfo()
	{
		cellCoords = Vector2.one * -1;
		direction = SpawnDirection.Center;
		startWorkTime = 0;
	}

	/// <summary>
	/// Chaining to the default constructor means a null or self source leaves the defaults: cell
	/// (-1,-1), Center direction and zero start time.
	/// </summary>
	public SpawnCrystalInfo(SpawnCrystalInfo info) : this()
	{
		if (info == null || ReferenceEquals(info, this)) return;

		cellCoords = new Vector2(info.cellCoords.x, info.cellCoords.y);
		enemy = info.enemy;
		startDelay = info.startDelay;
		startWave = info.startWave;
		mobCountToSpeedUp = info.mobCountToSpeedUp;
		speedUp = info.speedUp;
		minDelay = info.minDelay;
		direction = info.direction;
		startWorkTime = info.startWorkTime;
	}
}
