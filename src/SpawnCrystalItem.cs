/*
 * Row widget for one spawn crystal's settings; Awake fills the enemy type and direction popups
 * with the Enemies and SpawnDirection names that SpawnCrystalsEditor later parses back with
 * Enum.Parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SpawnCrystalItem : BaseObject{
	public UILabel lbl_cryNum;
	public UILabel lbl_startWave;
	public UILabel lbl_startDelay;
	public UIPopupList lst_enemyType;
    public UIPopupList lst_direction;
	public UILabel lbl_minDelay;
	public UILabel lbl_mobsCount;
	public UILabel lbl_speedUp;
	public UILabel lbl_startTime;

	private void Awake() {
		lst_enemyType.items.AddRange(Enum.GetNames(typeof(Enemies)));
        lst_direction.items.AddRange(Enum.GetNames(typeof(SpawnDirection)));
	}
}
