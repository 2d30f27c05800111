/*
 * Hero flags start at bit 1; All combines the four heroes, giving 30.
 */
using System;

[Flags]
public enum HeroName
{
	None = 0,
	Barbarian = 1 << 1, 
	Knight = 1 << 2,
	Archer = 1 << 3, 
	Mage = 1 << 4,

	All = Barbarian + Knight + Archer + Mage
}
