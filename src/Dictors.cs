/*
 * Enumerates six named characters plus one Reserved entry; declaration order sets each underlying
 * value.
 */
using UnityEngine;

public enum Dictors {
	Goblin, 
	Archer, 
	Knight, 
	OldWarrior, 
	Governor, 
	EvilGuy,
	Reserved
}
