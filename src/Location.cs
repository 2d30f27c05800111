/*
 * Two-valued side selector, left or right.
 */
using UnityEngine;

public enum Location
{
	Left,
	Right
}
