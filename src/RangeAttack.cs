/*
 * Fires one bullet per Shot from bulletStartPosition at the current target. The bullet gets the
 * buff type, target, attack and attacker, plus a rolled damage. That roll is damage times
 * critPower when a uniform draw falls below critChance, then adjusted by ApplyBonusDamage for the
 * target. An optional start effect is parented at the start point and removed when the attack
 * animation ends.
 */
using UnityEngine;

public class RangeAttack : BaseAttack {

	public Transform bulletPrefab;
	public Transform bulletStartPosition;

    public Transform beginAttackPrefab;
    Transform beginAttackInst;
	
	public override void Shot() {
        SoundConstructor.runtime.SoundPlay(movingTurret.attackSoundName);
		Transform newBullet = Instantiate(bulletPrefab, bulletStartPosition.position, new Quaternion()) as Transform;
		newBullet.position = bulletStartPosition.position;
		BaseBullet cBaseBullet = newBullet.GetComponent<BaseBullet>();
		cBaseBullet.Buff = buffType;
		cBaseBullet.Target = curTarget;

        if (beginAttackPrefab != null) {
            beginAttackInst = Instantiate(beginAttackPrefab) as Transform;
            beginAttackInst.parent = bulletStartPosition;
            beginAttackInst.localPosition = new Vector3(0, 0, 0);
        }

        // For example, with damage 10, critChance 0.2 and critPower 2, a draw of 0.1 gives 20 and
        // a draw of 0.5 gives 10.
        float curDamage = damage * (Random.Range(0f, 1f) < critChance ? critPower : 1);
        curDamage = ApplyBonusDamage(curTarget, bonusDamageByMob, curDamage);

        cBaseBullet.Damage = curDamage;
        cBaseBullet.attack = this;
        cBaseBullet.attacker = movingTurret;

        // The bullet takes the shooter's layer.
        newBullet.gameObject.layer = gameObject.layer;

        RestartAttack();
	}
	
	public override void AnimAttackEnded() {
		base.AnimAttackEnded();
        
        if (beginAttackInst != null) {
            Destroy(beginAttackInst.gameObject);
        }
	}
}
