/*
 * Freezes the target while the buff lasts. SetBuff blocks movement, stops the model animation and
 * attaches a stun prefab, raised 20 units on a unit named Ork. EndBuff unblocks movement, restarts
 * and ends the attack, resumes the animation and removes the prefab.
 */
using UnityEngine;

public class StunBuff : BaseBuff {

    bool cached_MoveObject_Enabled;
    bool cached_AttackController_Enabled;
    GameObject stun;

    protected override void SetBuff() {
        base.SetBuff();

        // A target that is already dead gets no stun effect.
        if (target.isDead) {
            Destroy(stun);
            return;
        }
        target.moveObject.Block = true;
        target.model.animation.Stop();

        stun = Instantiate(Resources.Load("Prefabs/stun"), target.transform.position, new Quaternion()) as GameObject;
        stun.transform.parent = target.transform;
        if (target.gameObject.name == "Ork")
        {
            stun.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 20, target.transform.position.z);
        } else
        {
            stun.transform.position = target.transform.position;
        }
        
    }

    protected override void EndBuff() {
        // For a dead target, nothing is restored and the base EndBuff is skipped.
        if (target.isDead) {
            return;
        }
        target.moveObject.Block = false;
        target.attackController.GetComponentInChildren<BaseAttack>().RestartAttack();
        target.attackController.EndAttack();

        target.model.animation.Play();
        Destroy(stun);

        base.EndBuff();
    }

}
