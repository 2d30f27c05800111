/*
 * Names the achievements that can be earned; each member is one goal, identified by its enum
 * value.
 */
using UnityEngine;

public enum AchiveType{
	kill15,
	killBomder,
	upgradeTrap,
	set10traps,
	repair5doors,
	set3tirs, 
	kill10Bear,
	killBoss,
	kill100,
	kill10Bandit,
	dontMove,
	withoutTraps,
	allClothing,
	repair5Kapkan,
	heroDead,
	livel1of15,
	buy3Hero,
	killWhiteBearByHero,
	kill5byDinamite,
	kill5Boss
}
