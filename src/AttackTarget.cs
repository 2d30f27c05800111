/*
 * Selects which side an attack is aimed at: heroes or enemies.
 */
using UnityEngine;

public enum AttackTarget
{
		Hero,
		Enemy
}
