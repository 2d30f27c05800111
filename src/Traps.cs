/*
 * Trap identifiers; the listed order sets each member's integer value.
 */
using UnityEngine;

/// <summary>
/// Trap ids.
/// </summary>
public enum Traps {
	StakesWood_1, Kapkan_1, SlowMetal_1,
		KapkanBig_1, StakesMetal_1, Saw_1, Spring_1, DisableFlySaw_1,
		Saw_9, Stakes_9, Powder_9, Reaper_9, PowderUp_9, Hammer_9
}
