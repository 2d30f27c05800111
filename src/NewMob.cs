/*
 * A NewStuff popup that also has health and damage labels.
 */
using UnityEngine;

public class NewMob : NewStuff
{

	public UILabel hp_lbl;
	public UILabel dmg_lbl;



}
