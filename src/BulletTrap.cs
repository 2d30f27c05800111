using UnityEngine;

public class BulletTrap : BaseTrap {

    public Transform bulletPrefab;

    Transform bullet;

    protected override void Attack() {
        CreateBullet();
    }


    /// <summary>
    /// Each attack spawns one bullet, and the field keeps only the latest.
    /// </summary>
    void CreateBullet() {
        bullet = Instantiate(bulletPrefab) as Transform;
    }
}
