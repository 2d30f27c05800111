/*
 * Bit flags for buffs; members combine with bitwise OR, and None is zero.
 */
using UnityEngine;

[System.Flags]
public enum BuffType {
	None = 0,
	PoisonBuff = 1 << 0,
	SlowBuff = 1 << 1,
	DisableFlyBuff = 1 << 2,
}
