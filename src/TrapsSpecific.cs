/*
 * Three scopes: Air, Ground or All.
 */
using UnityEngine;

public enum TrapsSpecific {
	Air,
	Ground,
	All
}
