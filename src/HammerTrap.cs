/*
 * AttackStun runs the trap's Attack, then stuns each unit in range that is not on the Hero layer,
 * adding a StunBuff lasting stunTime where absent and resetting its delay in every case.
 */
using UnityEngine;

public class HammerTrap : BaseTrap {

    public float stunTime; 

    private void AttackStun() {

        Attack();


        foreach (MovingTurret turret in turretsInRange) {
            if (LayerMask.LayerToName(turret.gameObject.layer) == "Hero") {
            } else {
                StunBuff buff = turret.GetComponent<StunBuff>();

                if (buff == null) {
                    buff = turret.gameObject.AddComponent<StunBuff>();
                    buff.duration = stunTime;
                }

                buff.ResetDelay();
            }
        }
    }

}
