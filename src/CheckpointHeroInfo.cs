/*
 * Serializable snapshot of a hero's name, grid cell coordinates and hp, with a copy constructor
 * and a default that marks the hero as unset at cell (-1,-1).
 */
using System;
using UnityEngine;

[Serializable]
public class CheckpointHeroInfo
{
	public string name;
	public Vector2 cellCoords;
	public float hp;

	public CheckpointHeroInfo(CheckpointHeroInfo info)
	{
		name = info.name;
		cellCoords = new Vector2(info.cellCoords.x, info.cellCoords.y);
		hp = info.hp;
	}

	public CheckpointHeroInfo()
	{
		name = "#undef";
		cellCoords = Vector3.one*-1;
	}
}
