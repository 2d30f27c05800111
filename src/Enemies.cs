/*
 * Enumerates enemy kinds; the listed order sets each member's integer value.
 */
using UnityEngine;
public enum Enemies {
	Bear, GoblinThief, GoblinSword, GoblinBomb,
		Skeleton, SkeletonWarrior, Rogue, Ork, zombie, DarkPriestess,
		GoblinShaman, BearWhite, GoblinLancer, Wolf, Demonessa, Lich, RogueArcher,
		Tank
}
