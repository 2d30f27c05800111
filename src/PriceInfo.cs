/*
 * Pairs an integer price with a text label as one value type.
 */
using UnityEngine;

public struct PriceInfo
{
	public int price;
	public string label;
}
