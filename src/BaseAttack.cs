/*
 * Runs one attack of a turret from a child object: it charges a timer, reports turrets entering
 * and leaving its trigger, and applies damage and effects when it fires. Update adds frame time to
 * curDelay until delay is reached and then raises attackAvailable; the parent's AttackController
 * responds by calling StartAttack, which turns the model, plays the attack animation and stores
 * the target. Shot applies damage, buffs, stun, slow and splash, then RestartAttack zeroes the
 * charge and raises attackEnded, so the cycle begins again. Explode attacks skip this path and
 * kill their own turret instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAttack : BaseObject
{
    public delegate void AttackEvent(BaseAttack attack);
    public event AttackEvent attackAvailable;
    public event AttackEvent attackStarted;
    public event AttackEvent attackEnded;
    public event AttackEvent attackShot;

    public delegate void NewTarget(BaseAttack attack, MovingTurret turret);
    public event NewTarget addTarget;
    public event NewTarget removeTarget;

    public AttackType attackType;          //animtype
    public BuffType buffType;            //Тип дебафа, наносимого атакой
    public float delay;             //время чарджа атаки
    public float initialDelay;         //время, которое должно пройти до начала атаки
    public float CurDelay { get { return curDelay; } }
    public float damage;            //режим урона от атаки
    public float critChance;        //Шанс критического урона
    public float critPower = 2;        //Множитель критического урона
    public float slowPercent;       //размер снижения скорости атаки
    public float slowTime;          //время снижения скорости атаки
    public float stunPercent;       //шанс заморозки
    public float stunTime;          //время заморозки
    public float splashValue;           //Урон по области в проценнтах
    /// <summary>
    /// Extra damage fraction keyed by the target object's name: a value of 0.5 turns 10 damage into
    /// 15.
    /// </summary>
    public Dictionary<string, float> bonusDamageByMob = new Dictionary<string, float>();

    /// <summary>
    /// Lower values are tried first by AttackController.
    /// </summary>
    public int priority;            //Приоритет в атаке

    protected float curDelay;   //Текущий пройденный таймер
    protected MovingTurret curTarget;   //Цель атаки

    /// <summary>
    /// The turret object this attack sits under; set in Awake and used to reach sibling components
    /// and build animation names.
    /// </summary>
    protected Transform parent;          //Метка атакующего

    private AnimationState _anim;
    /// <summary>
    /// Looked up lazily and cached once found; the clip name joins the parent object's name and the
    /// attack type with an underscore.
    /// </summary>
    public AnimationState anim
    {
        get
        {
            if (_anim == null && animController != null)
                _anim = animController.Anim[parent.name + "_" + attackType.ToString()];
            return _anim;
        }
    }
    protected AttackController attackController;
    protected MovingTurret movingTurret;

    private AnimationController animController;

    private bool isAttack;
    private bool wasExploded = false;

    private bool wasAttackAdded = false;

    void Awake()
    {
        // Awake resolves the parent's components before any Start runs; animController is fetched
        // in Start instead.
        parent = transform.parent;
        attackController = parent.GetComponent<AttackController>();
        movingTurret = parent.GetComponent<MovingTurret>();
    }

    void Start()
    {
        curDelay = 0;
        animController = parent.GetComponent<AnimationController>();
    }

    public void StartAttack(MovingTurret target)
    {
        // A moving target is faced through its current cell, and isAttack is set so Update keeps
        // turning toward it. Walls, gates and crystals are faced once through their cell, and
        // anything else faces the world origin.
        if (target.moveObject != null)
        {
            parent.GetComponent<MovingTurret>().model.LookAt(target.moveObject.CurrentCell.transform.position);
            isAttack = true;
        }
        else
        {
            Vector3 pos = Vector3.zero;
            if (target.GetComponent<BaseWall>() != null)
            {
                pos = target.GetComponent<BaseWall>().curCell.transform.position;
            }
            else if (target.GetComponent<Gate>() != null)
            {
                pos = target.GetComponent<Gate>().curCell.transform.position;
            }
            else if (target.GetComponent<SpawnCrystal>() != null)
            {
                pos = target.GetComponent<SpawnCrystal>().curCell.transform.position;
            }
            parent.GetComponent<MovingTurret>().model.LookAt(pos);
        }
        // Keeps only the yaw, so the model never tilts toward a target at another height.
        parent.GetComponent<MovingTurret>().model.localRotation = Quaternion.Euler(new Vector3(0, parent.GetComponent<MovingTurret>().model.localRotation.eulerAngles.y, 0));
        //Играть аниму
        if(attackType == AttackType.ExplodeAttack)
        {
            Explode();
            return;
        }
        else
        {
            animController.PlayAnimation(parent.name + "_" + attackType.ToString(), true);
            parent.GetComponent<AttackController>().isAttacking = true;
            curTarget = target;
        }

        if (attackStarted != null)
            attackStarted(this);
    }

    private void Explode()
    {
        // The flag makes any later call do nothing, so the sound and the death happen once.
        if (wasExploded)
            return;
        SoundConstructor.runtime.SoundPlay(movingTurret.attackSoundName, false);
        wasExploded = true;
        attackController.ClearEvents();
        movingTurret.Death(true, false);
    }

    public void AnimAttackShot()
    {
        if (attackShot != null)
            attackShot(this);

        Shot();
    }

    public virtual void AnimAttackEnded()
    {
        animController.PlayAnimation(transform.parent.name + "_static", false);
        // Clearing isAttack stops Update from turning the model.
        isAttack = false;
    }
    
    public virtual void Shot()
    {
        SoundConstructor.runtime.SoundPlay(movingTurret.attackSoundName, false);

        if (curTarget != null)
        {
            if (buffType != BuffType.None)
            {
                BaseBuff.AddBuff(curTarget, buffType.ToString());
            }

            // Crit roll: with damage 10, critChance 0.25 and critPower 2, a roll below 0.25 deals
            // 20, otherwise 10. Bonus damage is multiplied in after the crit.
            float cDamage = damage * (Random.Range(0f, 1f) < critChance ? critPower : 1);

            cDamage = ApplyBonusDamage(curTarget, bonusDamageByMob, cDamage);

            curTarget.Damage(cDamage, movingTurret);
            ApplyStun(curTarget, stunPercent, stunTime);
            ApplySlow(curTarget, slowPercent, slowTime);

            if (splashValue > 0)
                ApplySplash(curTarget, cDamage, this);
        }

        // Firing ends the attack even without a target, so the charge always restarts.
        RestartAttack();
    }

    public static void ApplyStun(MovingTurret turret, float chance, float time)
    {
        if (turret == null)
            return;
        // chance is a fraction from 0 to 1. An existing StunBuff keeps its duration and only has
        // its delay reset.
        if (Random.Range(0f, 1f) < chance)
        {
            StunBuff stanBuff = turret.GetComponent<StunBuff>();
            if (stanBuff == null)
            {
                stanBuff = turret.gameObject.AddComponent<StunBuff>();
                stanBuff.duration = time;
            }
            
            stanBuff.ResetDelay();
        }
    }

    public static void ApplySlow(MovingTurret turret, float percent, float time)
    {
        // A zero percent or time skips the slow. percent is a fraction stored on the buff times
        // 100, so 0.3 becomes 30; an existing SlowBuff keeps its values and only has its delay
        // reset.
        if (turret == null || percent == 0 || time == 0)
            return;
        SlowBuff slow = turret.GetComponent<SlowBuff>();
        if (slow == null)
        {
            slow = turret.gameObject.AddComponent<SlowBuff>();
            slow.slowPercent = percent * 100;
            slow.duration = time;
        }
        slow.ResetDelay();
    }

    public static void ApplySplash(MovingTurret turret, float damage, BaseAttack attack)
    {
        if (turret == null || attack.splashValue <= 0)
            return;
        GameObject splash = Instantiate(Resources.Load("Prefabs/bullets/Splash")) as GameObject;
        splash.transform.position = turret.transform.position;
        Explosion explosion = splash.GetComponent<Explosion>();
        // splashValue is a percentage of the hit: 20 damage with splashValue 50 gives the
        // explosion 10.
        explosion.damage = damage * (attack.splashValue / 100);
        explosion.attack = attack;
        explosion.attacker = turret;
    }

    public static float ApplyBonusDamage(MovingTurret turret, Dictionary<string, float> bonusByMob, float damage)
    {
        if (turret == null)
            return 0;
        if (bonusByMob.ContainsKey(turret.name))
        {
            damage *= bonusByMob[turret.name] + 1;
        }
        return damage;
    }

    public void RestartAttack()
    {
        // Zeroing both curDelay and wasAttackAdded restarts the charge loop in Update for delayed
        // and zero-delay attacks alike.
        curDelay = 0;
        wasAttackAdded = false;
        parent.GetComponent<AttackController>().isAttacking = false;
        if (attackEnded != null)
            attackEnded(this);
    }

    void Update()
    {
        if (curTarget != null && isAttack)
        {
            Transform model = parent.GetComponent<MovingTurret>().model;

            Vector3 direction = (curTarget.moveObject.CurrentCell.transform.position - model.position).normalized;

            Quaternion quat = Quaternion.LookRotation(direction);
            // Turns part of the way each frame, at seven times the frame time, then keeps only the
            // yaw.
            model.rotation = Quaternion.Slerp(model.rotation, quat, Time.deltaTime * 7);
            model.localRotation = Quaternion.Euler(new Vector3(0, model.localRotation.eulerAngles.y, 0));

            parent.GetComponent<MovingTurret>().model.localRotation = Quaternion.Euler(new Vector3(0, parent.GetComponent<MovingTurret>().model.localRotation.eulerAngles.y, 0));
        }

        // A zero-delay attack is announced once per restart, since the charge loop below never
        // runs for it.
        if (delay == 0 && !wasAttackAdded)
        {
            wasAttackAdded = true;
            if (attackAvailable != null)
                attackAvailable(this);
        }

        // attackAvailable is raised in the frame curDelay first reaches delay; no further event
        // follows until RestartAttack sets curDelay back to zero.
        if (curDelay < delay)
        {
            curDelay += Time.deltaTime;
            if (curDelay >= delay)
                if (attackAvailable != null)
                    attackAvailable(this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        MovingTurret turret = other.GetComponent<MovingTurret>();
        // Under the Target priority, only Wall-tagged colliders are reported. A Wall-layer turret
        // is reported only if the owner can attack walls or gives walls priority.
        if (turret != null && !(movingTurret.targetPriority == TargetPriority.Target && !other.CompareTag("Wall")))
        {
            if ((LayerMask.LayerToName(turret.gameObject.layer) != "Wall" || movingTurret.canAttackWalls || movingTurret.targetPriority == TargetPriority.Walls))
            {
                if (addTarget != null)
                    addTarget(this, turret);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        MovingTurret turret = other.GetComponent<MovingTurret>();
        if (turret != null)
        {
            // When the object named Archer loses a target during step 3 of the old tutorial, the
            // next tutorial window and grid group are shown and traps are enabled before the exit
            // is reported.
            if (transform.parent.gameObject.name == "Archer")
            {
                if (GameWindow.runtime.tutorialStep == 3 && RuntimeGDK.runtime.tutorialType == TutorialTypes.OldTutor)
                {
                    GameWindow.runtime.tutorial.ShowTutorWindow("T1_R44", false, 0, false, 0);
                    FillGrid.runtime.ActivateGroup(0);
                    GameWindow.runtime.tutorial.SetTarget(FillGrid.runtime.visibleGroups[0][0].transform, false, new Vector2());
                    RuntimeGDK.runtime.isTrapsActive = true;
                }
            }
            RemoveTarget(turret);
        }
    }

    /// <summary>
    /// Forwards the exit to listeners of removeTarget, which in AttackController is its
    /// RemoveTarget.
    /// </summary>
    void RemoveTarget(MovingTurret turret, bool isSuicide = false)
    {
        if (removeTarget != null)
            removeTarget(this, turret);
    }
}
