/*
 * A homing projectile that flies toward a MovingTurret target and applies its hit on contact. The
 * spawner sets Target, Damage and Buff before Start; with no target, or a dead one, the bullet
 * destroys itself at Start or on any frame. Each frame it moves speed units per second toward a
 * point 20 units above the target and faces that point. On touching the target it spawns endPrefab
 * if set, then either applies buff, damage, stun, slow and splash from attack, or plays reachSound
 * and releases expl. After that it is destroyed.
 */
using UnityEngine;

public class BaseBullet : BaseObject {

	public float speed;
	float damage;
	BuffType buff;
	
	MovingTurret target;

    public Explosion expl;
    public BaseAttack attack;

    public string reachSound;

    public Transform endPrefab;

    public bool isExploding;

    public MovingTurret attacker;

	
	public MovingTurret Target { set { target = value; } }
	public float Damage { set { damage = value; } }
	public BuffType Buff { set { buff = value; } }
    
	// Use this for initialization
	void Start () {
		if (target == null || target.isDead) {
			Destroy(this.gameObject);
			return;
		}
        this.transform.LookAt(target.transform.position + Vector3.up * 20, Vector3.down);
        // After LookAt, the x angle is turned by a further 90 degrees, a quarter turn of the
        // looked-at rotation.
        this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x + 90, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
	}
	
	// Update is called once per frame
	void Update () {
		if (target == null || target.isDead) {
			Destroy (this.gameObject);
			return;
		}			
		
		// Each step is the unit direction times speed times frame time; for example, speed 200 at
		// 0.02 s moves the bullet 4 units.
		this.transform.position += (target.transform.position - transform.position + Vector3.up * 20).normalized * speed * Time.deltaTime;
        this.transform.LookAt(target.transform.position + Vector3.up * 20, Vector3.down);
        this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x + 90, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
    }
	
	void OnTriggerEnter(Collider other) {
		MovingTurret otherTurret = other.GetComponent<MovingTurret>();
		// Only the assigned target triggers the hit, so other units pass through.
		if (otherTurret != null && otherTurret == target) {
            if (endPrefab != null) {
                Transform end = Instantiate(endPrefab) as Transform;
                end.position = transform.position;
                end.gameObject.SetActive(true);
            }
            if (!isExploding) {
                if (buff != BuffType.None) {
                    BaseBuff.AddBuff(target, buff.ToString());
                }
                target.Damage(damage, attacker);

                // attack must be set by the spawner, because its stun, slow and splash settings
                // are read directly.
                BaseAttack.ApplyStun(target, attack.stunPercent, attack.stunTime);
                

                BaseAttack.ApplySlow(target, attack.slowPercent, attack.slowTime);
                
                if (attack.splashValue > 0) {
                    
                    BaseAttack.ApplySplash(target, damage, attack);
                }

            } else {
                SoundConstructor.runtime.SoundPlay(reachSound);
                expl.damage = damage;
                expl.attack = attack;
                // Detaching expl before the bullet is destroyed keeps it from being destroyed
                // along with the bullet if it is one of its children.
                expl.transform.parent = null;
                expl.gameObject.SetActive(true);
            }
            Destroy(this.gameObject);
        }
    }
}
