/*
 * Drives one trap on a grid cell: trigger events add units to turretsInRange, and each Update
 * counts cooldown and starts an attack when at least one tracked unit is still alive. Starting an
 * attack either plays the attack clip or, for traps without animation, calls Attack right away;
 * Attack leads to ToAttack and then DoDamage. DoDamage hits every tracked unit, then either
 * activates the trap (reactivating traps) or rolls the break chance. Activation sets wasActivated
 * and shows a reload marker until Reload clears it. Static sets on ConstantTrap and DisableFlyTrap
 * are shared by all such traps and decide when their looping sound stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class BaseTrap : BaseObject
{
    #region fields

    public TrapType curTrapType = TrapType.Base1_0;
    public TrapType upgradeTrapType = TrapType.Stackes1_0;
    /// <summary>
    /// When set, DoDamage destroys the trap right after its first damage pass.
    /// </summary>
    public bool isDestroying;
    public int price = 5;
    public int reloadPrice = 3;
    public int repairPrice = 3;
    /// <summary>
    /// Base damage per unit per hit, before the crit multiplier and the hero percentage are
    /// applied.
    /// </summary>
    public float damage;
    /// <summary>
    /// Seconds between attack starts; currentCooldown counts up toward this value.
    /// </summary>
    public float cooldown = 5f;
    /// <summary>
    /// Percent from 0 to 100, checked against Random.Range(0, 100) after each hit of a trap that is
    /// not reactivating; 20 breaks about one hit in five.
    /// </summary>
    public float breakChance = 20;
    /// <summary>
    /// Fraction from 0 to 1, rolled separately for each unit that is hit.
    /// </summary>
    public float critChance;
    public float critPower = 2f;
    /// <summary>
    /// Only used as the duration of a StunBuff this trap adds; a buff the unit already has keeps
    /// its own duration.
    /// </summary>
    public float stunningTime = 1;
    /// <summary>
    /// Fraction from 0 to 1, rolled once per hit for all units together.
    /// </summary>
    public float stunChance;
    /// <summary>
    /// Serves two purposes: the wait before attacking when isDelayed is set, and the length, in
    /// seconds, that Start stretches the reload clip to.
    /// </summary>
    public float delay = 3f;
    /// <summary>
    /// Seconds of a timed reload; only used when isReloadByTimer is set.
    /// </summary>
    public float reloadTime = 10f;

    /// <summary>
    /// Start blocks this cell's path node when set and unblocks it when clear.
    /// </summary>
    public bool isClosed;
    /// <summary>
    /// A reactivating trap never rolls to break. After a hit it becomes activated, and it starts no
    /// new attack until Reload clears wasActivated.
    /// </summary>
    public bool isReactivating = false;

    /// <summary>
    /// While set, Update activates the trap each time wasActivated is false, and ReloadTimer does
    /// not count.
    /// </summary>
    public bool isLockActivated;
    [HideInInspector]
    public Cell curCell;
    [HideInInspector]
    public bool wasActivated;
    [HideInInspector]
    public bool isBroken;

    /// <summary>
    /// May hold entries for units that were destroyed without leaving the trigger, so each reader
    /// skips null entries.
    /// </summary>
    protected List<MovingTurret> turretsInRange = new List<MovingTurret>();
    protected float currentCooldown;
    /// <summary>
    /// The broken marker created by Break, destroyed by Repair and OnDestroy.
    /// </summary>
    Transform broken;

    /// <summary>
    /// These two filters apply only to enemy units; heroes are added without checking them.
    /// </summary>
    public bool isAttackAirTargets;
    public bool isAttackGroundTargets = true;

    public bool isDelayed;
    private bool isDelaying;
    private float curDelay;

    /// <summary>
    /// Start fills the attack and reload names by substring match; an empty string means no
    /// matching clip was found.
    /// </summary>
    private string attackClipName = string.Empty;
    private string reloadClipName = string.Empty;
    private string repairClipName = string.Empty;
    private string breakClipName = string.Empty;

    /// <summary>
    /// When set, the trap's renderers are drawn at half alpha while it is activated.
    /// </summary>
    public bool isAlphing;

	public bool isWOAnimation;

	/// <summary>
	/// Shown in place of baseObject during an attack. When its ActingObjectListener reports the
	/// end, the trap swaps back and activates.
	/// </summary>
	public GameObject actingObject;
	public GameObject baseObject;

	/// <summary>
	/// Screen-space marker created on activation, placed above the trap each frame, and destroyed
	/// by Reload or OnDestroy.
	/// </summary>
	Transform reloadMarker;
    /// <summary>
    /// Prefab spawned each time an attack starts; each copy is destroyed after 2 seconds.
    /// </summary>
    public Transform actionEffect;

    public string trapSound;

    /// <summary>
    /// When set, an activated trap reloads by itself after reloadTime, and reloadView shows the
    /// progress.
    /// </summary>
    public bool isReloadByTimer;
    public HealthBar reloadView;

    public TrapsUpgrades dependentFromUpgrade;

    public int upgradeStep;
    public float BaseViewDamage;

    /// <summary>
    /// Seconds counted since activation; reset by ActivateTimer(true).
    /// </summary>
    private float reloadTimerCount;

    #endregion

    #region mono methods

    protected virtual void Start()
	{
        transform.localPosition += new Vector3(0, 2, 0);

		// The counter starts full, so the first unit that enters can trigger an attack on the next
		// Update.
		currentCooldown = cooldown;

        if (isClosed)
        {
            FillGrid.runtime.grid.blockedNodes.Add(curCell.node);
            curCell.node.IsBlocked = true;
        }
        else
        {
            // Unblocking happens only when the node is in blockedNodes, so the node list and
            // IsBlocked change together.
            if (FillGrid.runtime.grid.blockedNodes.Contains(curCell.node))
            {
                FillGrid.runtime.grid.blockedNodes.Remove(curCell.node);
                curCell.node.IsBlocked = false;
            }
        }

        if (!isWOAnimation)
        {
            foreach (AnimationState state in animation)
            {
                // "Reload" is checked first, so a clip whose name holds both words counts as the
                // reload clip.
                if (state.clip.name.Contains("Reload"))
                {
                    reloadClipName = state.clip.name;
                    // Sets the speed to speed × length / delay, so the clip plays for delay
                    // seconds. For example, a 2 s clip with delay 4 ends up at speed 0.5, which
                    // plays for 4 s.
                    state.speed /= delay / state.clip.length;
                }
                else if (state.clip.name.Contains("Attack"))
                {
                    attackClipName = state.clip.name;
                }
            }

            // An already activated trap is shown in its attack pose.
            if (wasActivated)
            {
                animation.Play(attackClipName);
            }
        }

		if (isBroken)
		{
			Break();
		}

		if (actingObject != null && actingObject.GetComponent<ActingObjectListener>() != null)
		{
			// ActivateBaseObject completes activation for traps that use an acting object.
			actingObject.GetComponent<ActingObjectListener>().endedEvent += ActivateBaseObject;
		}

        BaseViewDamage = damage;
    }

    protected virtual void Update()
    {
        if (currentCooldown < cooldown)
        {
            currentCooldown += Time.deltaTime;
        }

        // An attack starts only when all of these hold: the cooldown is full, the list is not
        // empty, the trap is not an already activated reactivating trap, it is not broken, it is
        // not already waiting, and at least one entry is non-null.
        if (currentCooldown >= cooldown && turretsInRange.Count > 0)
        {
            if (!isReactivating || !wasActivated)
            {
                if (!isBroken && !isDelaying)
                {
					if (turretsInRange.Any(a => a != null))
					{
	                    if (!isDelayed)
	                    {
	                        StartAttack();
	                    }
	                    else
	                    {
	                        // The cooldown stays full during the wait, but isDelaying keeps this
	                        // branch from starting the wait again.
	                        isDelaying = true;
	                        curDelay = 0;
	                    }
					}
                }
            }
        }

        if (isDelaying)
        {
            curDelay += Time.deltaTime;

            if (curDelay >= delay)
            {
                isDelaying = false;

                // StartAttack still returns when the list emptied during the wait.
                StartAttack();
            }
        }

        if (isLockActivated)
        {
            // After Reload clears wasActivated, a locked trap activates again on the next frame,
            // and the attack clip plays once per activation.
            if (!wasActivated)
            {
                Activated();

                if (this.animation != null)
    			{
    				this.animation.Play(attackClipName);
    			}
            }
        }

        // Covers activation that ran while GameWindow.runtime was null, when Activated could not
        // create the marker.
        if (wasActivated && reloadMarker == null && GameWindow.runtime != null)
        {
            reloadMarker = GameWindow.runtime.CreateReloadMarker(this);
        }

        ReloadTimer();

        if (reloadMarker != null)
        {
            // Maps the trap's position through the main camera's viewport into the GUI camera's
            // world space, flattens z, then moves the marker 50 local units up.
            Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);

            screenPos = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(screenPos);
            screenPos.z = 0;

            reloadMarker.position = screenPos;
            reloadMarker.localPosition += Vector3.up * 50;
        }
    }

    /// <summary>
    /// Decides whether to attack before ToStartAttack starts it.
    /// </summary>
    private void StartAttack()
    {
		if (turretsInRange.Count == 0)
		{
			return;
		}

		// Any other trap holds fire while only heroes are in range. Destroyed entries are skipped.
		if (!(this is ConstantTrap))
		{
			bool isHeroInRange = false;
			bool isMobInRange = false;

			for (int i = 0; i < turretsInRange.Count; i++)
			{
				if (turretsInRange[i] == null)
				{
					continue;
				}

				if (LayerMask.LayerToName(turretsInRange[i].gameObject.layer) == "Hero")
				{
					isHeroInRange = true;
				}
				else
				{
					isMobInRange = true;
				}
			}

			// When heroes and mobs are both in range, the trap still fires, and DoDamage hits the
			// heroes too at their reduced percentage.
			if (isHeroInRange && !isMobInRange)
			{
				return;
			}

            ToStartAttack();
		}
		else
		{
            ToStartAttack();
		}
	}

    private void ToStartAttack()
    {
        // Resetting here means the next start comes at least cooldown seconds later, whether or
        // not this attack deals damage.
        currentCooldown = 0;

        // Only traps without animation call Attack from here; in the animated branches this method
        // does not call it.
        if (isReactivating)
        {
            if (!isWOAnimation)
            {
                animation.Play(attackClipName);
            }
            else
            {
                Attack();
            }
        }
        else
        {
            if (!isWOAnimation)
            {
                // Only a trap that is not reactivating falls back to the default clip when no
                // attack clip was found.
                if (attackClipName != string.Empty)
                {
                    animation.Play(attackClipName);
                }
                else
                {
                    animation.Play();
                }
            }
            else
            {
                Attack();
            }
        }

        if (actionEffect != null)
        {
            var actionTransform = Object.Instantiate(actionEffect) as Transform;
            // The effect keeps the prefab's own height but takes the trap's x, z and rotation.
            actionTransform.position = new Vector3(transform.position.x, actionTransform.position.y, transform.position.z);
            actionTransform.rotation = transform.rotation;

            Destroy(actionTransform.gameObject, 2);
        }
    }

	/// <summary>
	/// Heroes are looked up on the collider's own object and skip the air and ground filters. Other
	/// units are looked up on the parent first, then on the collider itself, and must be enemies.
	/// Each added unit also subscribes RemoveTurret to its death, so a dying unit leaves the list.
	/// </summary>
	private void OnTriggerEnter(Collider other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer) == "Hero")
        {
            var movingTurret = other.transform.GetComponent<MovingTurret>();

			if (movingTurret == null)
			{
				return;
			}

            if (this is ConstantTrap)
            {
                // A hero added here does not start the looping sound; only an enemy can start it.
                ConstantTrap.allTurrets.Add(movingTurret);
                movingTurret.deathEvent += RemoveConstant;
            }

            AddTurret(movingTurret);

            movingTurret.deathEvent += RemoveTurret;

            return;
        }

        if (other.transform.parent == null)
        {
            return;
        }

        var turret = other.transform.parent.GetComponent<MovingTurret>();

        if (turret == null)
        {
            turret = other.transform.GetComponent<MovingTurret>();

            if (turret == null)
            {
                return;
            }
        }

        // && binds tighter than ||, so a flying unit needs isAttackAirTargets and a ground unit
        // needs isAttackGroundTargets.
        if (turret.moveObject.isCanFly && !isAttackAirTargets || !turret.moveObject.isCanFly && !isAttackGroundTargets)
        {
            return;
        }

        if (turret != null && turret.isEnemy)
        {
            if (this is ConstantTrap)
            {
                ConstantTrap.allTurrets.Add(turret);
                turret.deathEvent += RemoveConstant;

                // The flag is static, so only the first enemy across all ConstantTrap instances
                // starts the loop; RemoveConstant stops it when the shared set empties.
                if (!ConstantTrap.isSoundPlaying)
                {
                    ConstantTrap.isSoundPlaying = true;

                    SoundConstructor.runtime.SoundPlay(trapSound, true);
                }
            }

            if (this is DisableFlyTrap)
            {
                // This mirrors the ConstantTrap branch, with its own shared set and sound flag.
                DisableFlyTrap.allTurrets.Add(turret);
                turret.deathEvent += RemoveDisable;

                if (!DisableFlyTrap.isSoundPlaying)
                {
                    DisableFlyTrap.isSoundPlaying = true;

                    SoundConstructor.runtime.SoundPlay(trapSound, true);
                }
            }
            
            AddTurret(turret);

            turret.deathEvent += RemoveTurret;
        }
    }

    /// <summary>
    /// This mirrors OnTriggerEnter: it unsubscribes the death handler, then removes the unit.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer) == "Hero")
        {
            var movingTurret = other.transform.GetComponent<MovingTurret>();

			if (movingTurret == null)
			{
				return;
			}

            movingTurret.deathEvent -= RemoveTurret;
            RemoveTurret(movingTurret);

            // Only a constant trap takes the hero out of the shared set; the hero may still stand in
            // another constant trap while it leaves a trap of another kind.
            if (this is ConstantTrap)
            {
                RemoveConstant(movingTurret, true);
            }

            return;
        }

        if (other.transform.parent == null)
        {
            return;
        }

        var turret = other.transform.parent.GetComponent<MovingTurret>();

        // As on entering, a collider on the unit's own object is looked up there.
        if (turret == null)
        {
            turret = other.transform.GetComponent<MovingTurret>();
        }

        // No air or ground filter is checked here; the removals below do nothing for a unit that
        // was never added, because each checks Contains first.
        if (turret != null && turret.isEnemy)
        {
            turret.deathEvent -= RemoveTurret;
            RemoveTurret(turret);

            if (this is ConstantTrap)
            {
                RemoveConstant(turret, true);
            }

            if (this is DisableFlyTrap)
            {
                RemoveDisable(turret, true);
            }
        }
    }

    /// <summary>
    /// Runs both on trigger exit and as a death handler. The Contains guard turns a second call for
    /// the same unit into a no-op, such as its death after it has already left.
    /// </summary>
    private void RemoveConstant(MovingTurret turret, bool isSuicide)
    {
        if (!ConstantTrap.allTurrets.Contains(turret))
        {
            return;
        }

        ConstantTrap.allTurrets.Remove(turret);

        // This instance's trapSound is stopped once no unit remains in the shared set, whichever
        // trap added the last one.
        if (ConstantTrap.allTurrets.Count == 0)
        {
            ConstantTrap.isSoundPlaying = false;

            SoundConstructor.runtime.SoundStop(trapSound);
        }
    }

    /// <summary>
    /// Same as RemoveConstant, but for the DisableFlyTrap set and its sound flag.
    /// </summary>
    private void RemoveDisable(MovingTurret turret, bool isSuicide)
    {
        if (!DisableFlyTrap.allTurrets.Contains(turret))
        {
            return;
        }

        DisableFlyTrap.allTurrets.Remove(turret);

        if (DisableFlyTrap.allTurrets.Count == 0)
        {
            DisableFlyTrap.isSoundPlaying = false;

            SoundConstructor.runtime.SoundStop(trapSound);
        }
    }

	protected void DoDamage()
    {
        // The loop runs over this separate snapshot of non-null units, so turretsInRange can
        // change during the loop without disturbing it.
        List<MovingTurret> notNullTurrets = new List<MovingTurret>();

        for (int i = 0; i < turretsInRange.Count; i++)
        {
            if (turretsInRange[i] != null)
            {
                notNullTurrets.Add(turretsInRange[i]);
            }
        }

		bool isStunning = false;

		// One roll for the whole hit: either every unit hit is stunned or none is; stunChance 0.25
		// stuns on about a quarter of hits.
		if (UnityEngine.Random.Range(0f, 1f) < stunChance)
		{
			isStunning = true;
		}				

        for (int i = 0; i < notNullTurrets.Count; i++)
        {
            float damageValue = damage;

			// Crits are rolled per unit. For example, damage 10 with critPower 2 deals 20.
			if (UnityEngine.Random.Range(0f, 1f) < critChance)
			{
				damageValue *= critPower;
			}

			if (LayerMask.LayerToName(notNullTurrets[i].gameObject.layer) == "Hero")
			{
				// Heroes take the level's percentage of the value. For example, a 20 hit at 50
				// percent deals 10.
				notNullTurrets[i].Damage(damageValue * RuntimeGDK.runtime.prefab_Levels.trapsHeroDamagePercent / 100, null);
			}
			else
			{
				notNullTurrets[i].Damage(damageValue);
			}

			if (isStunning)
			{
				StunBuff currentStunBuff = notNullTurrets[i].GetComponent<StunBuff>();

				if (currentStunBuff == null)
				{
					currentStunBuff = notNullTurrets[i].gameObject.AddComponent<StunBuff>();

					// ResetDelay is called on both new and existing buffs.
					currentStunBuff.duration = stunningTime;
				}

				currentStunBuff.ResetDelay();
			}
        }
        
        // In the first tutorial level at step 4, a hit whose first unit survives shows a tutorial
        // window, points it at the first broken gate found, and turns gates on.
        if(RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1 && GameWindow.runtime.tutorialStep == 4 
           && notNullTurrets.Count > 0 && !notNullTurrets[0].isDead)
        {
            GameWindow.runtime.tutorial.ShowTutorWindow("T1_R55");
            
            var gates = FindObjectsOfType(typeof(Gate)) ;
            foreach(var gateObj in gates)
            {
                var gate = (Gate)gateObj;
                if(gate.isBroken)
                {
                    GameWindow.runtime.tutorial.SetTarget(gate.transform);
                    break;
                }
            }

            RuntimeGDK.runtime.isGatesActive = true;
        }

        if (isDestroying)
        {
            // Unity destroys the object at the end of the frame, so the steps below still run.
            Destroy(gameObject);
        }

		if (isReactivating)
		{
			// A trap with an acting object is activated instead through ActivateBaseObject, when
			// the listener's end event fires.
			if (actingObject == null)
			{
				Activated();
			}
		}
		else
		{
			// breakChance is read as a percent; with 20, any roll below 20.0 breaks the trap.
			float breakChanceValue = UnityEngine.Random.Range(0f, 100f);

		    if (breakChanceValue < breakChance)
		    {
		        Break();
		    }
		    else
		    {
		        // A trap that survives plays its reload clip, except constant traps and traps
		        // without animation.
		        if (reloadClipName != string.Empty && !(this is ConstantTrap) && !isWOAnimation)
		        {
		            animation.Play(reloadClipName);
		        }
		    }
		}
    }

    /// <summary>
    /// Subscribed in Start. It stops the acting animation, restores the base visuals, then
    /// activates the trap.
    /// </summary>
    private void ActivateBaseObject()
	{
		actingObject.animation.Stop();
		actingObject.SetActive(false);
		baseObject.SetActive(true);

		Activated();
	}

    protected void Activated()
    {
        // The guard makes repeated calls harmless until Reload clears the flag.
        if (wasActivated)
        {
            return;
        }

        wasActivated = true;

        if (isAlphing)
        {
            foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                // Reading material gives this renderer its own material, so only this trap's
                // colour alpha changes.
                var currentColor = item.material.color;
                currentColor.a = 0.5f;
                item.material.color = currentColor;
            }

            foreach (var item in GetComponentsInChildren<MeshRenderer>())
            {
                var currentColor = item.material.color;
                currentColor.a = 0.5f;
                item.material.color = currentColor;
            }
        }

		if (GameWindow.runtime != null)
        {
            reloadMarker = GameWindow.runtime.CreateReloadMarker(this);
        }

        ActivateTimer(true);
    }

    /// <summary>
    /// Counts only for timed traps that are activated and not locked. Once the count reaches
    /// reloadTime, Reload clears wasActivated, and counting stops until the next activation.
    /// </summary>
    void ReloadTimer()
    {
        if (!isReloadByTimer || !wasActivated || isLockActivated)
        {
            return;
        }

        reloadTimerCount += Time.deltaTime;

        UpdateReloadView();

        if (reloadTimerCount >= reloadTime)
        {
            Reload();
        }
    }

    /// <summary>
    /// Requires reloadView when isReloadByTimer is set. The count resets only on activation, not on
    /// deactivation.
    /// </summary>
    void ActivateTimer(bool isActivate)
    {
        if (!isReloadByTimer)
        {
            return;
        }

        reloadView.gameObject.SetActive(isActivate);

        if (isActivate)
        {
            reloadTimerCount = 0;
        }
    }

    void UpdateReloadView()
    {
        if (reloadView != null)
        {
            // The offset works out to t / reloadTime − 0.5, moving from −0.5 to 0.5. For example,
            // 5 s of a 10 s reload gives 0.
            reloadView.targetOffset = new Vector2(0.5f - (1 - reloadTimerCount / reloadTime), 0);
        }
    }

    /// <summary>
    /// The marker is placed 9 units above the trap and stays until Repair or destruction.
    /// </summary>
    public void Break()
    {
        isBroken = true;

        broken = Object.Instantiate(TrapKeeper.runtime.broken) as Transform;
        broken.position = transform.position + Vector3.up * 9;
    }
    
    /// <summary>
    /// Applies the same hero-only check as StartAttack, but here DisableFlyTrap is exempt along
    /// with ConstantTrap.
    /// </summary>
    protected virtual void Attack()
    {
		if (turretsInRange.Count == 0)
		{
			return;
		}

		if (!(this is ConstantTrap) && !(this is DisableFlyTrap))
		{
			bool isHeroInRange = false;
			bool isMobInRange = false;

			for (int i = 0; i < turretsInRange.Count; i++)
			{
				if (turretsInRange[i] == null)
				{
					continue;
				}

				if (LayerMask.LayerToName(turretsInRange[i].gameObject.layer) == "Hero")
				{
					isHeroInRange = true;
				}
				else
				{
					isMobInRange = true;
				}
			}

			if (isHeroInRange && !isMobInRange)
			{
				return;
			}

            ToAttack();
		}
		else
		{
            ToAttack();
		}
			
    }

    private void ToAttack()
    {
		// The visuals stay swapped until the listener's end event calls ActivateBaseObject.
		if (actingObject != null)
		{
			baseObject.SetActive(false);
			actingObject.SetActive(true);

			actingObject.animation.Play();
		}

        // Plays the trap sound once per attack, unlike the looping play started on entry.
        SoundConstructor.runtime.SoundPlay(trapSound);

        DoDamage();
	}

	protected virtual void AddTurret(MovingTurret otherTurret, bool isSuicide = false)
    {
        // The Contains check keeps each unit in the list at most once.
        if (!turretsInRange.Contains(otherTurret))
        {
            turretsInRange.Add(otherTurret);
        }
    }

    protected virtual void RemoveTurret(MovingTurret otherTurret, bool isSuicide = false)
    {
        if (turretsInRange.Contains(otherTurret))
        {
            turretsInRange.Remove(otherTurret);
        }
    }

    /// <summary>
    /// The cooldown is not reset, so Update can attack again on its next frame if units are in
    /// range.
    /// </summary>
    public virtual void Repair()
    {
        isBroken = false;

        if (broken != null)
        {
            Destroy(broken.gameObject);
        }
    }

    public void Reload()
    {
        ActivateTimer(false);

        if (reloadMarker != null)
        {
            Destroy(reloadMarker.gameObject);
        }

        // Clearing the flag reopens attacks for reactivating traps, and lets a locked trap
        // activate again.
        wasActivated = false;

        if (!isWOAnimation)
        {
            animation.Play(reloadClipName);
        }

        if (isAlphing)
        {
            foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                var currentColor = item.material.color;
                currentColor.a = 1f;
                item.material.color = currentColor;
            }

            foreach (var item in GetComponentsInChildren<MeshRenderer>())
            {
                var currentColor = item.material.color;
                currentColor.a = 1f;
                item.material.color = currentColor;
            }
        }
    }

    /// <summary>
    /// Removes the trap from TempLevelController.runtime.traps so that later checkpoints no longer
    /// read it.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (broken != null)
        {
            Destroy(broken.gameObject);
        }

        if (reloadMarker != null)
        {
            Destroy(reloadMarker.gameObject);
        }

        TempLevelController.runtime.traps.Remove(this);
    }
    #endregion
}
