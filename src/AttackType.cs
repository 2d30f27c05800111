/*
 * Distinguishes an ordinary attack from an explosive one.
 */
using UnityEngine;

public enum AttackType
{
		BaseAttack,
		ExplodeAttack
}
