/*
 * Classifies items into four categories by integer value.
 */
using UnityEngine;

public enum ItemType
{
	Attack,
	Defense,
	Orb,
	Potion
}
