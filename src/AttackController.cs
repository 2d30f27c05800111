/*
 * Coordinates a turret's child attacks by tracking which turrets are inside each attack's trigger,
 * which attacks have finished charging, and which target to hit. BaseAttack events drive it:
 * addTarget and removeTarget maintain the per-attack range lists, attackAvailable adds a charged
 * attack to a priority-sorted list and tries to start an attack, and attackEnded takes that attack
 * back out. Starting an attack records currentAttack and currentTarget, hooks the target's death
 * and cell-change events through SetMTTarget, and sets CanAttack to false until another attack
 * becomes available. A target picked by the player through SetAttackTarget takes precedence over
 * the current and the nearest target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AttackController : BaseObject {

    /// <summary>
    /// Every BaseAttack found under this object in Awake; each one's events are wired to this
    /// controller.
    /// </summary>
    public List<BaseAttack> allAttacks = new List<BaseAttack>();
    /// <summary>
    /// Attacks whose charge has completed, kept sorted by ascending priority so the lowest value is
    /// tried first; an attack leaves the list when it ends.
    /// </summary>
    [SerializeField]
    private List<BaseAttack> availableAttacks = new List<BaseAttack>();
    /// <summary>
    /// Targets inside each attack's trigger, keyed by the attack; a turret inside two triggers
    /// appears in both lists.
    /// </summary>
    private Dictionary<BaseAttack, List<MovingTurret>> turretsInRange = new Dictionary<BaseAttack, List<MovingTurret>>();
    /// <summary>
    /// Flat list with one entry per trigger entry, so the same turret can appear once for each
    /// attack whose range holds it; Update only checks that it is not empty.
    /// </summary>
    public List<MovingTurret> turrets = new List<MovingTurret>();
    [SerializeField]
    private bool canAttack = true;

    private BaseAttack currentAttack;
    private MovingTurret _currentTarget;
    public MovingTurret currentTarget { get { return _currentTarget; } set { _currentTarget = value; } }
    /// <summary>
    /// Target picked by the player; while it is set, automatic target choice skips any attack whose
    /// range does not contain it.
    /// </summary>
    public MovingTurret turretSetByPlayer = null;

    private MovingTurret thisTurret;

    private bool _isAttacking;
    public bool isAttacking { get { return _isAttacking; } set { _isAttacking = value; } }

    /// <summary>
    /// When true, Update returns at once and does nothing.
    /// </summary>
    public bool Block = false;

    public bool CanAttack { 
        get { 
            return canAttack; 
        } 
        set {
            canAttack = value;
            if (canAttack)
            {
                // Precedence groups this as "not moving" or "(cell not set by the player and a
                // target exists)", so a moving turret still attacks while chasing a target of its
                // own. Setting the property to false starts nothing.
                if (availableAttacks.Count > 0 && (!thisTurret.moveObject.isMoving || !thisTurret.moveObject.isCellSetByPlayer && thisTurret.target != null))
                {
                    StartAttack();
                }
            }
        } 
    }

    public void NullTarget()
    {
        currentTarget = null;
        turretSetByPlayer = null;
    }

    /// <summary>
    /// Returns true only when there is a current target, it is inside at least one attack's range,
    /// and it is the same turret the player picked; a target chosen automatically gives false.
    /// </summary>
    public bool TargetNotNull()
    {
        if (currentTarget == null)
            return false;

        bool inRange = false;

        foreach (var list in turretsInRange.Values)
        {
            if (list.Contains(currentTarget))
            {
                inRange = true;
                break;
            }              
        }

        if (currentTarget != null && inRange && currentTarget == turretSetByPlayer)
            return true;

        return false;
    }

    void Update()
    {
        if (Block)
            return;
        if (thisTurret.isDead || thisTurret.health <= 0)
            return;

        // An attack starts only while the turret stands still, at least one attack is charged and
        // something is in range. The current attack and target are reused when the player has
        // picked nothing or picked that same target; otherwise the scanning overload chooses
        // afresh.
        if (CanAttack && availableAttacks.Count > 0 && !thisTurret.moveObject.isMoving && turrets.Count > 0)
        {
            if (currentAttack != null && currentTarget != null)
            {
                if (turretSetByPlayer == null || turretSetByPlayer == currentTarget)
                {
                    StartAttack(currentTarget, currentAttack);
                }
                else
                {
                    StartAttack();
                }
            }
            else
            {
                StartAttack();
            }
        }
        // Checks every attack's range list, so an enemy that targets heroes walks on to the next
        // hero once nothing is inside any trigger and it has stopped moving.
        bool empty = true;
        foreach (BaseAttack key in turretsInRange.Keys)
        {
            if (turretsInRange[key].Count > 0)
            {
                empty = false;
                break;
            }
        }

        if (thisTurret.isEnemy && thisTurret.targetPriority == TargetPriority.Heroes && empty && !thisTurret.moveObject.isMoving)
        {
            thisTurret.GoToNextHero();
        }
    }



    void Awake()
    {
        // GetComponentsInChildren also returns components on this object itself, not only on its
        // children.
        BaseAttack[] attacks = GetComponentsInChildren<BaseAttack>();

        allAttacks.AddRange(attacks);

        foreach (BaseAttack attack in allAttacks)
        {
            attack.attackAvailable += new BaseAttack.AttackEvent(AddAvailable);
            attack.attackEnded += new BaseAttack.AttackEvent(AttackEnded);
            attack.addTarget += new BaseAttack.NewTarget(AddTarget);
            attack.removeTarget += new BaseAttack.NewTarget(RemoveTarget);
        }

        // thisTurret must be assigned before the CanAttack setter runs, because the setter reads
        // thisTurret.moveObject whenever availableAttacks, which is serialized and may start
        // non-empty, has entries.
        thisTurret = GetComponent<MovingTurret>();

        CanAttack = true;       
    }


    /// <summary>
    /// Новая цель в радиусе срабатывания атаки
    /// </summary>
    private void AddTarget(BaseAttack attack, MovingTurret turret)
    {
        // Handles a key whose list was stored as null as well as a missing key; in both branches
        // the turret goes into the per-attack list and the flat list.
        if (turretsInRange.ContainsKey(attack))
        {
            if (turretsInRange[attack] == null)
            {
                turretsInRange[attack] = new List<MovingTurret>();
            }
            turretsInRange[attack].Add(turret);

            turrets.Add(turret);
        }
        else
        {
            turretsInRange.Add(attack, new List<MovingTurret>());
            turretsInRange[attack].Add(turret);

            turrets.Add(turret);
        }
        // Subscribes again on each entry, so a target in range of two attacks gets two death
        // handlers; RemoveTarget drops one on each exit.
        turret.deathEvent += new MovingTurret.DeathEvent(RemoveTargetEvent);

        // A turret sent to a cell by the player keeps going and does not react to new targets.
        if (thisTurret.moveObject.isCellSetByPlayer)
            return;

        if (thisTurret.moveObject.isMoving)
        {
            // A moving turret stops for a newcomer only when it had no target, the newcomer is its
            // target, or the newcomer is tagged Wall; setting CanAttack to true may then start an
            // attack at once.
            if (thisTurret.target == null || thisTurret.target == turret || turret.CompareTag("Wall"))
            {
                thisTurret.moveObject.StopMoving(false);
                CanAttack = true;
            }
        }

        if (CanAttack)
        {
            // Groups as "(ally and no other player pick)" or "enemy": an allied turret with a
            // player-picked target ignores other arrivals, while an enemy attacks whatever enters.
            // The call resolves to the overload that scans all available attacks.
            if (!thisTurret.isEnemy && (turretSetByPlayer == null || turretSetByPlayer == turret) || thisTurret.isEnemy)
                {
                StartAttack(attack);
                }
        }
    }

    /// <summary>
    /// Цель вышла из радиуса срабатывания атаки
    /// </summary>
    private void RemoveTarget(BaseAttack attack, MovingTurret turret)
    {
        if (ContainTarget(attack, turret))
        {
            // A target still inside another attack's trigger stays the current and player target.
            bool isInOtherRange = turretsInRange.Any(pair => pair.Key != attack && pair.Value.Contains(turret));
            if (currentTarget == turret && !isInOtherRange)
            {
                NullMTTarget(turret);
                NullTarget();
            }
            if (turretSetByPlayer == turret && !isInOtherRange)
            {
                turretSetByPlayer = null;
            }

            turretsInRange[attack].Remove(turret);
            turrets.Remove(turret);
            // Drops the death handler that this entry subscribed.
            turret.deathEvent -= new MovingTurret.DeathEvent(RemoveTargetEvent);
        }
    }

    /// <summary>
    /// Death handler: if the dead turret is still tracked, it drops one entry from the flat list,
    /// removes the turret from every attack's range list and clears it as the current and player
    /// target.
    /// </summary>
    private void RemoveTargetEvent(MovingTurret turret, bool isSuicide = false)
    {
        if (turrets.Contains(turret))
        {
            turrets.Remove(turret);
            for (int i = 0; i < allAttacks.Count; i++)
            {
                if (ContainTarget(allAttacks[i], turret))
                {

                    turretsInRange[allAttacks[i]].Remove(turret);
                    if (currentTarget == turret)
                    {
                        NullMTTarget(turret);
                        NullTarget();
                    }
                    if (turretSetByPlayer == turret)
                    {
                        turretSetByPlayer = null;
                    }
                }


            }
        }
    }

    public void RemoveTargetAll(MovingTurret turret)
    {
        // Read before the loop, because RemoveTarget may clear currentTarget when the turret
        // leaves its last range.
        bool isCurrentTarget = currentTarget == turret;
        foreach (var attack in allAttacks)
        {
            RemoveTarget(attack, turret);
        }

        // Interrupting an attack aimed at this turret resets its charge through RestartAttack.
        // That raises attackEnded, which takes the attack off the available list, and the model
        // returns to its idle animation.
        if (isAttacking && currentAttack != null)
        {
            if (isCurrentTarget)
            {
                currentAttack.RestartAttack();
                GetComponent<AnimationController>().PlayAnimation(name + "_static", false);
            }
        }

        // Catches a target that was current or player-picked without being in any range list,
        // since RemoveTarget clears nothing in that case.
        if (currentTarget == turret)
        {
            NullTarget();
        }
        if (turretSetByPlayer == turret)
        {
            turretSetByPlayer = null;
        }
    }

    public bool ContainTarget(BaseAttack attack, MovingTurret turret)
    {
        // A null attack means the first available attack, which holds the lowest priority value;
        // First throws InvalidOperationException when no attack is available.
        if (attack == null)
        {
            attack = availableAttacks.First();
        }

        if (turretsInRange.ContainsKey(attack) && turretsInRange[attack].Contains(turret))
            return true;
        return false;
    }

    /// <summary>
    /// Конец аттаки
    /// </summary>
    private void AttackEnded(BaseAttack attack)
    {
        // Once removed, the attack cannot be chosen again until its charge completes and
        // attackAvailable adds it back.
        if (availableAttacks.Contains(attack))
            availableAttacks.Remove(attack);

        gameObject.GetComponent<MovingTurret>().AttackEnded();
    }

    public void AttackShot()
    {
        if(currentAttack != null)
        {
            currentAttack.Shot();
        }
    }

    public void EndAttack()
    {
        if (currentAttack != null)
        {
            currentAttack.AnimAttackEnded();           
        }
        // With no current attack, Update's next pass picks one through the scanning StartAttack.
        currentAttack = null;
    }

    public bool SetAttackTarget(MovingTurret turret)
    {
        // A player-picked target overrides any cell the player ordered the turret to.
        thisTurret.moveObject.isCellSetByPlayer = false;

        int curPriority = int.MaxValue;
        bool canSet = false;
        // Among the attacks whose range holds the turret, keeps the one with the lowest priority
        // value: with priorities 3 and 1 both in range, the attack with 1 wins. Charge state is
        // not checked here.
        foreach (BaseAttack key in turretsInRange.Keys)
        {
            if (ContainTarget(key, turret) && key.priority < curPriority)
            {
                currentAttack = key;
                currentTarget = turret;
                curPriority = key.priority;
                canSet = true;
            }
        }
        // The pick is recorded even when no attack reaches the turret; CanAttack then goes false,
        // and the pick still filters later automatic choices.
        turretSetByPlayer = turret;

        if (canSet)
            return true;
        else
        {
            CanAttack = false;
            return false;
        }
    }

    public bool StartAttack(MovingTurret turret, BaseAttack attack = null)
    {
        if (thisTurret.isDead || thisTurret.health <= 0)
            return false;

        if (attack == null)
        {
            // Falls back to the first available attack; First throws when none is available.
            attack = availableAttacks.First();
        }
        if (turret == null)
            return StartAttack(attack);

        if (thisTurret.moveObject.isCellSetByPlayer)
            return false;
        // Only the flag is cleared; no StopMoving call is made here.
        if (thisTurret.moveObject.isMoving)
        {
            thisTurret.moveObject.isMoving = false;
        }
        currentAttack = attack;
        SetMTTarget(turret);
        attack.StartAttack(turret);

        CanAttack = false;
        return true;
    }

    public void SetMTTarget(MovingTurret target)
    {
        // Unhooks the previous target, then removes before adding so repeated calls never stack
        // duplicate death handlers.
        ClearEvents();
        target.deathEvent -= new MovingTurret.DeathEvent(thisTurret.TargetKilled);
        if (target.moveObject != null)
        {            
            target.moveObject.event_changeCell -= new MovingObject.ChangeCell(SetMOObject);
            target.moveObject.event_changeCell += new MovingObject.ChangeCell(SetMOObject);
        }
        thisTurret.target = target;
        target.deathEvent += new MovingTurret.DeathEvent(thisTurret.TargetKilled);
    }

    public void ClearEvents()
    {
        // Unhooks from the previous target so its death and cell changes no longer reach this
        // turret.
        if (thisTurret.target != null)
        {
            thisTurret.target.deathEvent -= new MovingTurret.DeathEvent(thisTurret.TargetKilled);
            if (thisTurret.target.moveObject != null)
            {
                thisTurret.target.moveObject.event_changeCell -= new MovingObject.ChangeCell(SetMOObject);
            }
        }
    }

    private void NullMTTarget(MovingTurret target)
    {
        // Acts only when the given turret is this turret's current movement target; otherwise
        // every hook stays in place.
        if (target != null && thisTurret.target == target)
        {
            thisTurret.target.deathEvent -= new MovingTurret.DeathEvent(thisTurret.TargetKilled);
            if (thisTurret.target.moveObject != null)
            {
                thisTurret.target.moveObject.event_changeCell -= new MovingObject.ChangeCell(SetMOObject);
            }
            thisTurret.target = null;
        }
    }

    private void SetMOObject(MovingTurret mt)
    {
        // Raised when a tracked target changes cell; the turret re-aims its movement only at its
        // current or player-picked target.
        if (mt != currentTarget && mt != turretSetByPlayer)
            return;
        thisTurret.moveObject.SetTarget(mt);
    }
   
	public bool StartAttack(BaseAttack attack = null)
    {
        if (thisTurret.isDead || thisTurret.health <= 0)
            return false;
        // Tries attacks in ascending priority order. For each attack with something in range, it
        // uses the player pick, then the current target, then the nearest turret; an attack whose
        // range lacks the pick or the current target is skipped rather than retargeted.
        foreach (BaseAttack key in availableAttacks)
        {
            if (turretsInRange.ContainsKey(key) && turretsInRange[key].Count > 0)
            {
                MovingTurret target;
                if (turretSetByPlayer != null)
                {
                    if (turretsInRange[key].Contains(turretSetByPlayer))
                        target = turretSetByPlayer;
                    else
                        continue;
                }
                else if (currentTarget != null)
                {
                    if (turretsInRange[key].Contains(currentTarget))
                        target = currentTarget;
                    else
                        continue;
                }
                else
                    target = GetNearestTarget(turretsInRange[key]);

                // A missing turret or one whose collider is disabled is passed over, and the next
                // attack is tried.
                if (target == null || !target.collider.enabled)
                    continue;
                currentTarget = target;
                thisTurret.moveObject.NullTarget();
                SetMTTarget(target);
                key.StartAttack(target);
                CanAttack = false;
                currentAttack = key;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Доступный вид атаки
    /// </summary>
    private void AddAvailable(BaseAttack attack)
    {
        availableAttacks.Add(attack);
        // OrderBy is stable, so attacks with equal priority keep their arrival order.
        availableAttacks = availableAttacks.OrderBy(a => a.priority).ToList();

        // If attacking was blocked, the setter itself may start an attack; otherwise a start is
        // tried directly.
        if (!CanAttack)
        {
            CanAttack = true;         
        }
        else
        {
            StartAttack();
        }
    }

    /// <summary>
    /// Убирает атаку из спика доступных
    /// </summary>
    private void RemoveAvailable(BaseAttack attack)
    {
        if (availableAttacks.Contains(attack))
            availableAttacks.Remove(attack);
    }

    /// <summary>
    /// Возвращает ближайшего мобила
    /// </summary>
    private MovingTurret GetNearestTarget(List<MovingTurret> targets)
    {
        // Squared distance gives the same ordering as distance without a square root. Ties keep
        // the earlier turret because the test is strict. Returns null for an empty list or when
        // every entry is skipped.
        float distance, minDistance = float.MaxValue;
        MovingTurret nearestTarget = null;

        foreach (var target in targets)
        {
            // Wall-layer turrets count only when this turret can attack walls or gives walls
            // priority.
            if (target == null || LayerMask.LayerToName(target.gameObject.layer) == "Wall" && !thisTurret.canAttackWalls && thisTurret.targetPriority != TargetPriority.Walls)
                continue;
            distance = (target.transform.position - transform.position).sqrMagnitude;
            if (distance < minDistance)
            {
                minDistance = distance;
                nearestTarget = target;
            }
        }
        return nearestTarget;
    }  

}
