/*
 * While not broken, deals damage every frame scaled by frame time; for example, BaseViewDamage 10
 * at 0.02 s gives 0.2 per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstantTrap : BaseTrap {

    public static bool isSoundPlaying = false;
    public static List<MovingTurret> allTurrets = new List<MovingTurret>();
	
	protected override void Update () {
        if (!isBroken) {
            damage = BaseViewDamage * Time.deltaTime;
    		DoDamage();
        }
	}
}
