/*
 * A short-lived damage area switched on by its owner. The collider starts disabled and turns on
 * once shouldExplode is set. OnTriggerEnter then hits each touched MovingTurret except the
 * attacker, and adds attack's stun and slow when attack is set. Three frames later the object is
 * hidden for reuse, or destroyed when shouldDestroy is set.
 */
using UnityEngine;

public class Explosion : BaseObject {

    public float damage;
    public bool shouldExplode;
    public BaseAttack attack;
    public MovingTurret attacker;
    public bool shouldDestroy;
    int curFrame = 0;

	void Awake() {
        // Kept off until shouldExplode is set, so nothing is hit while the object waits.
        collider.enabled = false;
    }

	void Update() {
        if (shouldExplode && !collider.enabled) {
            collider.enabled = true;
        }

        // The explosion lives three frames after shouldExplode is set, then is hidden for reuse,
        // with its count and collider reset, or destroyed when shouldDestroy is set.
        if (shouldExplode && curFrame < 3) {
            ++curFrame;
            if (curFrame == 3) {
                if (!shouldDestroy) {
                    curFrame = 0;
                    collider.enabled = false;
                    gameObject.SetActive(false);
                } else {
                    Destroy(gameObject);
                }
                
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        MovingTurret otherTurret = other.GetComponent<MovingTurret>();
        // When attacker is null, colliders without a MovingTurret also leave here.
        if (otherTurret == attacker) {
            return;
        }

        if (otherTurret != null) {
            float curDamage = damage;
            if (otherTurret.gameObject.layer == LayerMask.NameToLayer("Hero")) {
                // For example, damage 40 deals 20 to a unit on the Hero layer and 40 to any other
                // unit.
                curDamage = damage * 0.5f;
            }
            // The damage is applied with no attacker passed on.
            otherTurret.Damage(curDamage, null);
            
            if (attack != null) {
                BaseAttack.ApplyStun(otherTurret, attack.stunPercent, attack.stunTime);
                
                

                BaseAttack.ApplySlow(otherTurret, attack.slowPercent, attack.slowTime);
            }
        }
    }
}
