/*
 * Three named kick variants: Open, Closed and Base.
 */
using UnityEngine;

public enum KickTypes {
	Open,
	Closed,
	Base
}
