/*
 * Selects the mode a level is played in: normal, one life or unique.
 */
using UnityEngine;

public enum LevelModeType
{
	Normal,
	OneLife,
	Unique
}
