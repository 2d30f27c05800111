/*
 * Drives one grid unit (a hero, an enemy, or a gate-like object with this component) from spawn to
 * death: stats, movement, who it chases, damage and death. Awake hooks the sibling MovingObject so
 * that starting a move calls Run and ending one calls Stop. Start reads stats by name and layer,
 * applies bought upgrades and places the unit on a cell. For enemies it also picks a first
 * destination by targetPriority. Damage lowers health and, on a lethal hit, resurrects, defers to
 * deathEventPrimary or calls Death. Death raises deathEvent, and chasing units subscribed to it
 * through TargetKilled then choose a new destination.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingTurret : BaseObject
{
    /// <summary>
    /// Both death events use this signature; isSuicide is passed through from Death unchanged.
    /// </summary>
    public delegate void DeathEvent(MovingTurret turret, bool isSuicide);
    public event DeathEvent deathEvent;
    /// <summary>
    /// When this has any subscriber, a lethal hit in Damage calls it instead of Death, so that
    /// subscriber decides whether and when Death runs; deathEvent is raised only from Death itself.
    /// </summary>
    public event DeathEvent deathEventPrimary;
    public Transform model;
    [HideInInspector]
    public MovingTurret target;
    [HideInInspector]
    public List<MovingTurret> targets;
    public HealthBar healthbar;
    public int price = 5;
    public int liveDamagePrice = 1;
    [HideInInspector]
    public float autoAttackDelay;
    public bool isDead;
    public bool isEnemy;
    public TargetPriority targetPriority;
    [HideInInspector]
    public Vector2 startNode = Vector2.zero;
    [HideInInspector]
    float curDelay;
    [HideInInspector]
    public bool canAttack;
    public float health;
    public float maxHealth;
    [HideInInspector]
    public float regenPerSec;
    [HideInInspector]
    public int resurrectTimes;
    [HideInInspector]
    public float reflectionValue;
    public bool canAttackWalls
    {
        get
        {
            return _canAttackWalls;
        }
        set
        {
            _canAttackWalls = value;
        }
    }
    [HideInInspector]
    bool wasStarted;
    AnimationController animController;
    [HideInInspector]
    public AttackController attackController;
    [SerializeField]
    MovingObject _moveObject;
    public Transform deathPrefab;
    public bool isDeathPrefabUseOnSuicide;
    public bool isDeathPrefabUseAlways = true;
    public Transform range;
    [HideInInspector]
    public float healthToInitWith = -1;
    [HideInInspector]
    bool _canAttackWalls;
    public float Speed {
        set
        {
            // Writes straight through to the mover's current speed; this component stores no speed
            // of its own.
            _moveObject.speed = value; 
        }
        get
        {
            return _moveObject.speed;
        }
    }
    /// <summary>
    /// Setting this writes both the mover's initial speed and its current speed.
    /// </summary>
    public float InitSpeed
    {
        set
        {
            _moveObject.initialSpeed = value;
            Speed = value;
        }
        get
        {
            return _moveObject.initialSpeed;
        }
    }
    public bool isFullHP
    {
        get
        {
            // Exact float comparison; it holds after CureFull, or after Heal clamps to maxHealth.
            return health == maxHealth;
        }
    }
    public float healthPercent
    {
        get
        {
            return health / maxHealth;
        }
    }
    public MovingObject moveObject
    {
        get
        {
            return _moveObject;
        }
    }

    public GameObject swordEffect;
    public GameObject swordEffect_sec;
    public Transform deathEffect;

    //sound
    public string attackSoundName;
    public string deathSoundName;
    public string outSoundName;
    public Transform bloodEffect;
    public bool isInvulnerable;
    public GameObject DeathBlood;
    public GameObject HeroAttackViewer;
    /// <summary>
    /// The blood effect currently playing; CreateBlood won't spawn another while it exists, and it
    /// is destroyed after 0.8 s.
    /// </summary>
    Transform blood;
    public GameObject AuraObject;

    /// <summary>
    /// Caches sibling components and wires the move callbacks; the sword effects start hidden until
    /// ShowSwordEffect or ShowSecSwordEffect is called.
    /// </summary>
    void Awake()
    {
        _moveObject = GetComponent<MovingObject>();
        if (_moveObject != null)
        {
            _moveObject.startMove = Run;
            _moveObject.endMove = Stop;
        }
        animController = GetComponent<AnimationController>();
        attackController = GetComponent<AttackController>();
        healthToInitWith = -1;
        if(swordEffect != null)
        {
            swordEffect.SetActive(false);
        }
        if (swordEffect_sec != null)
        {
            swordEffect_sec.SetActive(false);
        }
    }

    void Start()
    {
        // Stats dictionaries are keyed by prefab name, and the Run, Stop and Death animation names
        // are built from name, so the "(Clone)" suffix that Instantiate adds must go first.
        name = name.Replace("(Clone)", string.Empty);
        // The layer picks hero or enemy setup; units on other layers skip both branches and keep
        // their inspector health.
        if (LayerMask.LayerToName(gameObject.layer).ToLower() == "hero")
        {
            TempLevelController.runtime.heroCount++;
            // A hero name missing from the dictionary makes this indexer throw.
            HeroStats heroStats = GlobalDataKeeper.heroes[name];
            health = heroStats.CurHealth;
            GetComponentInChildren<BaseAttack>().damage = heroStats.CurDamage;
            GetComponentInChildren<BaseAttack>().delay = GetComponentInChildren<BaseAttack>().initialDelay = heroStats.attackDelay;
            InitSpeed = heroStats.movingSpeed;
            LevelDataKeeper.InitItems(this);
            if (GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusHeroDamagePercent))
            {//damage
                BaseAttack ba = GetComponentInChildren<BaseAttack>();
                // Percent bonus, e.g. damage 20 with an upgrade value of 15 becomes 20 + 3 = 23.
                ba.damage += ba.damage * RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroDamagePercent) / 100f;
            }
            if(GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusHeroMSPercent))
            {
                Speed += Speed * RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroMSPercent) / 100f;
            }
            if (GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusHeroHPPercent))
            {
                health += health * RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroHPPercent) / 100f;
                maxHealth = health;
            }


            //Animation upgrade
            if(GlobalDataKeeper.boughtUpgrades.Contains((int)TrapsUpgrades.PlusHeroASPercent) && attackController != null)
            {
                // Cuts each attack's delay by value percent, capped at the whole delay, and raises
                // its animation speed by the same percent, e.g. value 20 turns delay 1.0 into 0.8
                // and animation speed 1 into 1.2.
                float value = RuntimeGDK.runtime.GetUpgradeValue(TrapsUpgrades.PlusHeroASPercent);
                Dictionary<BaseAttack, Vector2> changes = new Dictionary<BaseAttack, Vector2>();
                foreach(var atk in attackController.allAttacks)
                {
                    float absDelay = atk.delay * value * 0.01f;
                    absDelay = Mathf.Min(absDelay, atk.delay);
                    float absAnimSpeed = 0;
                    if(atk.anim != null)
                    {
                        absAnimSpeed = atk.anim.speed * value * 0.01f;
                    }
                    changes.Add(atk, new Vector2(absDelay, absAnimSpeed));
                    atk.delay -= absDelay;
                    // A value of 100 or more brings the delay to exactly 0, which is replaced by a
                    // tiny positive delay.
                    if(atk.delay == 0)
                    {
                        atk.delay = 0.00001f;
                    }
                    if(atk.anim != null)
                    {
                        atk.anim.speed += absAnimSpeed;
                    }
                }
            }

            // Heroes take hero cells in turn, and the index wraps to 0 once it passes the end,
            // e.g. with 3 cells an index of 3 becomes 0.
            if (CellController.runtime.heroCells.Count > 0)
            {
                _moveObject.isAutoOpenGates = true;
                if (CellController.runtime.heroCells.Count <= CellController.runtime.freeHeroCellInd)
                {
                    CellController.runtime.freeHeroCellInd = 0;
                }
                _moveObject.Init(CellController.runtime.heroCells[CellController.runtime.freeHeroCellInd]);
                CellController.runtime.freeHeroCellInd++;
            }
            
        }
        else if (LayerMask.LayerToName(gameObject.layer).ToLower() == "enemy")
        {
            // As with heroes, an enemy name missing from the dictionary makes this indexer throw.
            HeroStats enemyStats = GlobalDataKeeper.enemies[name];
            health = enemyStats.health;
            BaseAttack attack = GetComponentInChildren<BaseAttack>();
            if (attack != null)
            {
                attack.delay = enemyStats.attackDelay;
                attack.damage = enemyStats.baseDamage;
            }
            isEnemy = true;
            if (moveObject != null)
            {
                InitSpeed = enemyStats.movingSpeed;
                if(InitSpeed == 70)
                {
                    InitSpeed -= LevelDataKeeper.slowParamFastMobs;
                }
                // The mover's current speed starts at InitSpeed, slowdown included.
                GetComponent<MovingObject>().speed = InitSpeed;
                moveObject.isCanFly = enemyStats.isCanFly;
                // With no enemy cells, or all of them used, the enemy starts at a fixed grid
                // coordinate; otherwise it starts at startNode.
                if (CellController.runtime.enemyCells.Count == 0 || CellController.runtime.usedEnemyCells.Count == CellController.runtime.enemyCells.Count)
                {
                    _moveObject.Init(new Vector2(10, 15));
                }
                else
                {
                    _moveObject.Init(startNode);
                }
            }
            targets = EnemyController.runtime.targets;
            // The same priority dispatch runs again in TargetKilled whenever the chased unit dies.
            if (targetPriority == TargetPriority.Target)
            {
                GoToTarget();
            }
            else if (targetPriority == TargetPriority.Heroes)
            {
                GoToNextHero();
            }
            else if (targetPriority == TargetPriority.Walls)
            {
                GoToGate();
            }
            SoundConstructor.runtime.SoundPlay(outSoundName, false);
            // The first enemy of a kind that is neither shown before nor already queued records
            // its health and damage (cut to whole numbers) and shows the new-mob button; adding
            // its name to newMobs stops a second entry.
            if (attack != null && !GlobalDataKeeper.shownMobs.Contains(gameObject.name) && !GameWindow.runtime.newMobs.Contains(gameObject.name))
            {
                GameWindow.runtime.newMobs.Add(gameObject.name);
                Info newMob = new Info();
                newMob.health = (int)health;
                newMob.damage = (int)attack.damage;
                GameWindow.runtime.newMobsInfo.Add(gameObject.name, newMob);
                GameWindow.runtime.btnNewMob.SetActive(true);
            }
        }
        // Attacking stays off until a Stop happens with curDelay at or above autoAttackDelay.
        curDelay = 0;
        canAttack = false;
        wasStarted = false;
        if (healthbar != null && healthbar.renderer.materials.Length == 2)
        {
            // 0.5 is the full-health offset, the same value UpdateHealthbar gives at 100% health.
            healthbar.renderer.materials[1].mainTextureOffset = new Vector2(0.5f, 0);
        }
        // maxHealth is always taken from the final starting health, overriding any inspector
        // value.
        maxHealth = health;
        if (moveObject != null)
        {
            moveObject.initialSpeed = Speed;
        }
        // Applied after maxHealth is fixed, so the unit starts partly damaged against its full
        // maximum.
        if (healthToInitWith != -1)
        {
            health = healthToInitWith;
            UpdateHealthbar();
        }
        if(HeroAttackViewer != null)
        {
            HeroAttackViewer.gameObject.SetActive(false);
        }
    }

    public void ShowBlood()
    {
        if (DeathBlood != null)
        {
            DeathBlood.SetActive(true);
        }
    }

    /// <summary>
    /// Walks to the nearest closed gate by squared distance and falls back to GoToNextHero when no
    /// gate exists or none is closed.
    /// </summary>
    public void GoToGate()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // destroyed unit returns at once.
        if (this == null) return;
        if (TempLevelController.runtime.gates.Count != 0)
        {
            float minSqrMagnitude = int.MaxValue;
            Gate nearestGate = null;
            for (int i = 0; i < TempLevelController.runtime.gates.Count; i++)
            {
                if (TempLevelController.runtime.gates[i] != null && TempLevelController.runtime.gates[i].isClosed)
                {
                    float sqrMagnitude = (transform.position - TempLevelController.runtime.gates[i].transform.position).sqrMagnitude;
                    if (sqrMagnitude < minSqrMagnitude)
                    {
                        minSqrMagnitude = sqrMagnitude;
                        nearestGate = TempLevelController.runtime.gates[i];
                    }
                }
            }
            if (nearestGate != null)
            {
                _moveObject.SetTarget(nearestGate.curCell);
                if(target != null && target.HeroAttackViewer != null)
                {
                    target.HeroAttackViewer.gameObject.SetActive(false);
                }
                // Subscribing here makes this unit re-choose its destination through TargetKilled
                // when the gate dies.
                target = nearestGate.GetComponent<MovingTurret>();
                target.deathEvent += TargetKilled;
                if(target.HeroAttackViewer != null)
                {
                    target.HeroAttackViewer.gameObject.SetActive(!isDead);
                }
            }
            else GoToNextHero();
        }
        else GoToNextHero();
    }

    /// <summary>
    /// Always heads for the first cell in targetCells.
    /// </summary>
    void GoToTarget()
    {
        int ind = 0;
        Cell nodeCell = FillGrid.runtime.grid.GetNodeAt((int)CellController.runtime.targetCells[ind].x, (int)CellController.runtime.targetCells[ind].y).nodeCell;
        _moveObject.SetTarget(nodeCell);
        if (ind + 1 > CellController.runtime.targetCells.Count)
        {
            Destroy(gameObject);
            Debug.LogError("No target cells");
        }
    }

    /// <summary>
    /// Keeps the current target if it is a living non-enemy that isn't a gate; otherwise takes
    /// GetNearestTarget's choice, and with no living candidate walks to the target cell instead.
    /// </summary>
    public void GoToNextHero()
    {
        if(_moveObject == null) return;
        MovingTurret nearestTS = null;
        if (target != null && !target.isEnemy && target.GetComponent<Gate>() == null)
        {
            target.deathEvent -= TargetKilled;
            if(!target.isDead)
            {
                nearestTS = target;
            }
        }
        else
        {
            nearestTS = GetNearestTarget();
        }
        if(nearestTS == null || nearestTS.isDead)
        {
            GoToTarget(); return;
        }
        if (target != null)
        {
            target.deathEvent -= TargetKilled;
            if(target.HeroAttackViewer != null)
            {
                target.HeroAttackViewer.gameObject.SetActive(false);
            }
        }
        // The previous target's marker is hidden first and the new one is shown only while this
        // unit is alive.
        target = nearestTS;
        if (nearestTS.HeroAttackViewer != null)
        {
            nearestTS.HeroAttackViewer.gameObject.SetActive(!isDead);
        }
        target.deathEvent += TargetKilled;
        _moveObject.SetTarget(target);
    }

    /// <summary>
    /// Keeps the rigidbody awake, turns the model toward the next cell and gates attacking while
    /// moving, then applies regeneration.
    /// </summary>
    void Update()
    {
        if (rigidbody != null && rigidbody.IsSleeping())
        {
            rigidbody.WakeUp();
        }
        if(_moveObject != null && _moveObject.isMoving)
        {
            // Slerp with t = deltaTime * 7 closes about 12% of the remaining angle per frame at 60
            // fps; the next line keeps only the yaw so the model never tilts.
            Vector3 pos = _moveObject.nextCell.transform.position - model.position;
            pos = pos.normalized;
            Quaternion newRotation = Quaternion.LookRotation(pos);
            model.rotation = Quaternion.Slerp(model.rotation, newRotation, Time.deltaTime * 7);
            model.localRotation = Quaternion.Euler(new Vector3(0, model.localRotation.eulerAngles.y, 0));
            if (curDelay < autoAttackDelay)
            {
                curDelay += Time.deltaTime;
            }
            // Attacking is switched off when there is no attack target; with a target, Center is
            // called on the mover instead.
            if (attackController.CanAttack && !attackController.TargetNotNull())
            {
                attackController.CanAttack = false;
                canAttack = false;
            }
            else if (attackController.TargetNotNull())
            {
                _moveObject.Center();
            }
            if (target != null && target.HeroAttackViewer != null)
            {
                target.HeroAttackViewer.gameObject.SetActive(!isDead);
            }
        }
        if(regenPerSec > 0)
        {
            // Negative damage heals; Damage clamps it to maxHealth, skips blood because the amount
            // isn't positive, and does nothing once the unit is dead or while isInvulnerable
            // zeroes it.
            Damage(-regenPerSec * Time.deltaTime, null);
        }
    }

    /// <summary>
    /// MovingObject calls this when a move starts; wasStarted makes EndAttack run only once per
    /// move until Stop clears it.
    /// </summary>
    public void Run(Vector3 target)
    {
        if (!wasStarted)
        {
            wasStarted = true;
            attackController.EndAttack();
        }
        animController.PlayAnimation(name + "_run");
    }

    /// <summary>
    /// MovingObject calls this when a move ends; attacking is enabled only if enough time has built
    /// up in curDelay while moving.
    /// </summary>
    public void Stop(Vector3 target)
    {
        wasStarted = false;
        animController.PlayAnimation(name + "_static");
        if (curDelay >= autoAttackDelay)
        {
            canAttack = true;
            attackController.CanAttack = true;
        }
    }

    /// <summary>
    /// Old attack events are cleared before the new target is set, and the result is the attack
    /// controller's answer.
    /// </summary>
    public bool SetAttackTarget(MovingTurret turret)
    {
        attackController.ClearEvents();
        target = turret;
        return attackController.SetAttackTarget(turret);
    }

    public void AddTarget(MovingTurret newTarget)
    {
        targets.Add(newTarget);
    }

    public void RemoveTarget(MovingTurret remTarget)
    {
        targets.Remove(remTarget);
    }

    /// <summary>
    /// The order matters: dead units ignore all damage, reflection uses the raw amount before
    /// invulnerability zeroes it, and the clamp to maxHealth comes after the subtraction, so
    /// negative damage heals without overshooting.
    /// </summary>
    public void Damage(float damage, MovingTurret attacker = null)
    {
        if(isDead)
        {
            return;
        }
        if(attacker != null && reflectionValue != 0)
        {
            attacker.Damage(damage * reflectionValue, null);
        }
        if(isInvulnerable)
        {
            damage = 0;
        }
        health -= damage;
        // In the Level2 tutorial at step 5, a unit named "gates" that falls to 90% of its maximum
        // health or below shows the next tutorial window.
        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level2 && GameWindow.runtime.tutorialStep == 5 &&
            gameObject.name == "gates" && health <= maxHealth * 0.9)
        {
            GameWindow.runtime.tutorial.ShowTutorWindow("T2_R6", true, TutorialLabelPosition.BottomLeft, true);
            GameWindow.runtime.tutorial.SetTarget(FillGrid.runtime.grid.GetNodeAt(12, 10).nodeCell.transform);
        }
        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1 && GameWindow.runtime.tutorialStep == 11 &&
            gameObject.name == "Bear")
        {
            if(!(ItemsKeeper.runtime.buyedItems.Contains(63)))
            {
                ItemsKeeper.runtime.buyedItems.Add(63);
                ItemsKeeper.runtime.saveChangeableItems();
            }
            GameWindow.runtime.tutorial.LockColiders[2].transform.parent.parent.gameObject.SetActive(true);
            GameWindow.runtime.tutorial.ShowTutorWindow("T1_R12", true, TutorialLabelPosition.TopLeft, true);
            GameWindow.runtime.tutorial.SetTarget(FillGrid.runtime.grid.GetNodeAt(2,4).nodeCell.transform, false, new Vector2(-80,70));
        }
        // Only real damage spawns blood and, for heroes, the screen effect, which is the hard
        // variant below half health.
        if(damage > 0)
        {
            CreateBlood();
            if(gameObject.layer == LayerMask.NameToLayer("Hero"))
            {
                if(health < maxHealth / 2)
                {
                    GameWindow.runtime.DamageViewActivateHard();
                }
                else
                {
                    GameWindow.runtime.DamageViewActivateSimple();
                }
            }
        }
        if(gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            SoundConstructor.runtime.SoundPlay("GateDamage", false);
        }
        if (health > maxHealth)
        {
            health = maxHealth;
        }
        UpdateHealthbar();
        // E.g. 30 health taking 40 damage drops to -10; with a resurrect charge left the unit goes
        // back to maxHealth instead of dying.
        if (health <= 0)
        {
            if(resurrectTimes > 0)
            {
                CureFull();
                --resurrectTimes;
                return;
            }
            if (deathEventPrimary == null)
            {
                Death(false);
            }
            else
            {
                deathEventPrimary(this, false);
            }
        }
	}

    /// <summary>
    /// Allows one blood effect at a time, placed 25 units above the unit with a random yaw and
    /// destroyed after 0.8 s.
    /// </summary>
    public void CreateBlood()
    {
        if (blood != null || bloodEffect == null)
        {
            return;
        }
        blood = Instantiate(bloodEffect) as Transform;
        blood.parent = transform;
        blood.localPosition = Vector3.zero;
        blood.position += new Vector3(0,25,0);
        blood.rotation = Quaternion.Euler(300, Random.Range(0, 360), 180);
        blood.gameObject.SetActive(true);
        blood.GetComponent<ParticleSystem>().Play();
        Destroy(blood.gameObject, 0.8f);
    }

    public void CureFull()
    {
        health = maxHealth;
        UpdateHealthbar();
    }

    /// <summary>
    /// Caps the result at maxHealth before the bar is redrawn.
    /// </summary>
    public void Heal(float healValue)
    {
        health += healValue;
        health = Mathf.Min(health, maxHealth);
        UpdateHealthbar();
    }

    /// <summary>
    /// Maps health onto the bar's texture offset, e.g. full is 0.5, half is 0 and empty is -0.5.
    /// </summary>
    void UpdateHealthbar()
    {
        if (healthbar != null)
        {
            healthbar.targetOffset = new Vector2(0.5f - (1 - health / maxHealth), 0);
        }
    }

    /// <summary>
    /// isDead is set first so later Damage calls are ignored; collider and component are then
    /// disabled, and deathEvent fires last so its subscribers see a unit that is already dead.
    /// </summary>
    public void Death(bool isSuicide = false, bool isTargetReached = false)
    {
        isDead = true;
        if (HeroAttackViewer != null)
        {
            HeroAttackViewer.gameObject.SetActive(false);
        }
        if(target != null && target.HeroAttackViewer != null)
        {
            target.HeroAttackViewer.gameObject.SetActive(false);
        }
        // Non-enemies leave the shared target list, so enemies stop choosing them in
        // GetNearestTarget.
        if (!isEnemy)
        {
            TempLevelController.runtime.heroCount--;
            EnemyController.runtime.targets.Remove(this);
            RuntimeGDK.runtime.HeroDead(gameObject.name);
        }
        if (AuraObject != null)
        {
            Destroy(AuraObject);
        }
        if (!isTargetReached)
        {
            // The static kill counter pays a bonus on every fifth enemy kill, e.g. kills one to
            // four pay price and the fifth pays price plus bonusGoldPer_5_Kill, then the counter
            // resets.
            if (!isSuicide && isEnemy)
            {
                LevelDataKeeper.mobsKilledIn_5++;
                if (LevelDataKeeper.mobsKilledIn_5 == 5)
                {
                    price += LevelDataKeeper.bonusGoldPer_5_Kill;
                    LevelDataKeeper.mobsKilledIn_5 = 0;
                }
                TempLevelController.runtime.Money += price;
                if (gameObject.name.Contains("Bear"))
                {
                    SoundConstructor.runtime.SoundPlay("BearDeath", false);
                }
                else
                {
                    SoundConstructor.runtime.SoundPlay("MobDeath" + Random.Range(1, 4).ToString(), false);
                }
            }
            if (!isEnemy)
            {
                SoundConstructor.runtime.SoundPlay(deathSoundName, false);
            }
        }
        else
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Effects/MobsFinish")) as GameObject;
            go.transform.position = moveObject.finish.transform.position + new Vector3(0, 2, 0);
            SoundConstructor.runtime.SoundPlay("Mob_reached", false);
        }
        if (attackController != null)
        {
            attackController.ClearEvents();
        }
        if (healthbar != null)
        {
            healthbar.gameObject.SetActive(false);
        }
        if (moveObject != null)
        {
            moveObject.StopMoving(false);
            // A unit whose model is named "gate" makes its cell walkable again and restores the
            // standard material.
            if (moveObject != null && model.gameObject.name == "gate")
            {
                moveObject.CurrentCell.node.IsWalkable = true;
                moveObject.CurrentCell.renderer.material = CellController.runtime.standardMaterial;
            }
        }
        collider.enabled = false;
        enabled = false;
        if (target != null)
        {
            target.deathEvent -= TargetKilled;
        }
        // The death animation plays when there is no deathPrefab, or when the prefab is set for
        // neither this suicide case nor every death; otherwise the object is destroyed and the
        // prefab spawned.
        if (animController != null && (deathPrefab == null || (!(isSuicide && isDeathPrefabUseOnSuicide) && !isDeathPrefabUseAlways)))
        {
            animController.PlayAnimation(name + "_death", 1.3f);
            if (gameObject.name == "Tank")
            {
                SpawnController.runtime.currentQuantity += 3;
            }
            if (gameObject.layer == LayerMask.NameToLayer("Enemy") && !isTargetReached)
            {
                AddGoldEffectController.CreateEffectForGameObject(transform.position, price);
            }
        }
        else
        {
            // Unity destroys at the end of the frame, so the spawning below and EventDeath still
            // run.
            Destroy(gameObject);
            if (deathPrefab != null)
            {
                Transform t = Instantiate(deathPrefab) as Transform;
                t.position = transform.position;
                t.rotation = transform.rotation;
                Explosion exp = t.GetComponentInChildren<Explosion>();
                if (exp != null)
                {
                    if (isSuicide)
                    {
                        // The spawned explosion goes off only on suicide and uses this unit's
                        // attack damage.
                        exp.shouldExplode = true;
                    }
                    else
                    {
                        exp.shouldExplode = false;
                    }
                    exp.damage = GetComponentInChildren<BaseAttack>().damage;
                }
                Destroy(t.gameObject, 4f);
            }
            if(deathEffect != null)
            {
                Transform t = Instantiate(deathEffect) as Transform;
                t.position = transform.position;
                t.rotation = transform.rotation;
            }
        }
        EventDeath(isSuicide);
    }

    public void EventDeath(bool isSuicide)
    {
        if (deathEvent != null)
        {
            deathEvent(this, isSuicide);
        }
    }

    public void DestroyGO()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Handler subscribed to the chased unit's deathEvent: it drops that unit from the mover and
    /// attack controller, restarts a hero's attack with no target if it was the current one, then
    /// re-chooses a destination by targetPriority.
    /// </summary>
    public void TargetKilled(MovingTurret turret, bool isSuicide)
    {
        if (moveObject != null)
        {
            moveObject.NullTarget();
        }
        if (attackController != null)
        {
            attackController.RemoveTargetAll(turret);
            if (!isEnemy && attackController.currentTarget == turret)
            {
                attackController.StartAttack(null);
            }
        }
        if (targetPriority == TargetPriority.Heroes)
        {
            GoToNextHero();
        }
        else if (targetPriority == TargetPriority.Walls)
        {
            GoToGate();
        }
        else if (targetPriority == TargetPriority.Target)
        {
            GoToTarget();
        }
    }

    /// <summary>
    /// Resets attack gating, so the next attack needs a fresh build-up of curDelay while moving.
    /// </summary>
    public void AttackEnded()
    {
        canAttack = false;
        curDelay = 0;
    }

    /// <summary>
    /// Returns the closest living unit in the shared target list by squared distance, which orders
    /// the same as real distance without a square root; the first unit named "Knight" in list order
    /// wins at once, whatever its distance.
    /// </summary>
    public MovingTurret GetNearestTarget()
    {
        float minSqrMagnitude = float.MaxValue;
        MovingTurret nearestTS = null;
        float sqrMagnitude;
        foreach (MovingTurret ts in EnemyController.runtime.targets)
        {
            if(ts == null || ts.isDead)
            {
                continue;
            }
            if(this == null)
            {
                return null;
            }
            if(ts.gameObject.name == "Knight")
            {
                nearestTS = ts;
                break;
            }
            sqrMagnitude = (ts.transform.position - transform.position).sqrMagnitude;
            if (sqrMagnitude < minSqrMagnitude)
            {
                minSqrMagnitude = sqrMagnitude;
                nearestTS = ts;
            }
        }
        return nearestTS;
    }

	/// <summary>
	/// Hides the chased unit's marker so it doesn't stay on after this unit is gone.
	/// </summary>
	void OnDestroy()
	{
        if (target != null && target.HeroAttackViewer != null)
        {
            target.HeroAttackViewer.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Passes the throw straight to the mover.
    /// </summary>
    public void Throw(Cell targetCell)
    {
        moveObject.Throw(targetCell);
    }

    public void ShowSwordEffect()
    {
        if(swordEffect != null)
        {
            swordEffect.SetActive(true);
        }
    }

    public void HideSwordEffect()
    {
        if (swordEffect != null)
        {
            swordEffect.SetActive(false);
        }
    }

    public void ShowSecSwordEffect()
    {
        if(swordEffect_sec != null)
        {
            swordEffect_sec.SetActive(true);
        }
    }
    public void HideSecSwordEffect()
    {
        if (swordEffect_sec != null)
        {
            swordEffect_sec.SetActive(false);
        }
    }
}
