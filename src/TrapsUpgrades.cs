/*
 * Upgrade kinds: None, then gold and percentage bonuses, then unlocks for individual traps.
 */
using UnityEngine;

public enum TrapsUpgrades
{
	None,
	PlusGoldOnLevelStart,
	PlusGoldPercentOnSell,
	PlusGoldPercentOnReward,
	PlusPercentOnItemDrop,
	PlusHeroHPPercent,
	PlusHeroMSPercent,
	PlusHeroDamagePercent,
	PlusHeroASPercent,

	UnlockWoodStackes,
	UnlockMetalStackes,
	UnlockSlow,
	UnlockSpring,
	UnlockDisableFly,
	UnlockSaw9,
	UnlockStackes9,
	UnlockReaper,
	UnlockHammer
}
