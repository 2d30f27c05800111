using System.Linq;
using UnityEngine;

public class BulletTrap : BaseTrap {

    public Transform bulletPrefab;

    Transform bullet;

    protected override void Attack() {
        CreateBullet();
    }


    /// <summary>
    /// Each attack spawns one bullet at the trap, aimed at the first enemy in range with the trap's
    /// damage; the field keeps only the latest.
    /// </summary>
    void CreateBullet() {
        bullet = Instantiate(bulletPrefab) as Transform;
        bullet.position = transform.position;
        BaseBullet baseBullet = bullet.GetComponent<BaseBullet>();
        baseBullet.Target = turretsInRange.FirstOrDefault(a => a != null && a.isEnemy);
        baseBullet.Damage = damage;
    }
}
