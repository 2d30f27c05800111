/*
 * Tracks units inside this trigger and applies a per-frame aura to them. OnTriggerEnter admits a
 * MovingTurret only if its side, given by isEnemy, is allowed by isAffectEnemies or
 * isAffectHeroes. It adds the unit once, and when effect is set it attaches an effect instance 30
 * units above it. Update then calls applyAura with the frame time for each listed unit, and
 * subclasses override applyAura because the base does nothing. OnTriggerExit removes a unit and
 * its effect by their shared index, and OnDestroy destroys all effects and clears both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAura : MonoBehaviour {

    /// <summary>
    /// Kept parallel to effectOnTurrets: when effect is set, the effect for entry i sits at the
    /// same index.
    /// </summary>
    List<MovingTurret> affectedTurrets;
    List<Transform> effectOnTurrets;

    public bool isAffectEnemies;

    public bool isAffectHeroes;

    public Transform effect;


    /// <summary>
    /// Subclasses that override Start must call this, because Update and both trigger handlers use
    /// these lists.
    /// </summary>
    protected virtual void Start() {
        affectedTurrets = new List<MovingTurret>();
        effectOnTurrets = new List<Transform>();
    }

    void Update() {
        foreach (MovingTurret turret in affectedTurrets) {
            applyAura(turret, Time.deltaTime);
        }
    }

    protected virtual void applyAura(MovingTurret turret, float deltaTime) {
    }

    void OnTriggerEnter(Collider other) {
        MovingTurret otherTurret = other.transform.GetComponent<MovingTurret>();
        if (otherTurret != null) {
            // && binds before ||, so an enemy is rejected when isAffectEnemies is false and a hero
            // when isAffectHeroes is false.
            if (otherTurret.isEnemy && !isAffectEnemies || !otherTurret.isEnemy && !isAffectHeroes) {
                return;
            }
            
            if (!affectedTurrets.Contains(otherTurret)) {
                affectedTurrets.Add(otherTurret);
                if (effect != null) {
                    Transform effectInst = Instantiate(effect) as Transform;
                    effectInst.parent = otherTurret.transform;
                    effectInst.localPosition = new Vector3(0, 30, 0);
                    effectOnTurrets.Add(effectInst);
                }
            }
        }
    }

    void OnTriggerExit(Collider other) {
        int index = affectedTurrets.IndexOf(other.transform.GetComponent<MovingTurret>());
        // A listed unit is dropped on exit, and its effect too when the aura has one.
        if (index >= 0) {
            // The count check covers auras without an effect, whose effect list stays empty.
            if (effectOnTurrets.Count > index) {
                Destroy(effectOnTurrets[index].gameObject);
                effectOnTurrets.RemoveAt(index);
            }
            affectedTurrets.RemoveAt(index);
        }
    }

    void SetDestroy() {
        for (int i = 0; i < effectOnTurrets.Count; ++i) {
            // An effect can already be gone with its parent unit, so null entries are skipped.
            if (effectOnTurrets[i] != null) {
                Destroy(effectOnTurrets[i].gameObject);
            }
        }
        effectOnTurrets.Clear();
        affectedTurrets.Clear();
    }

    void OnDestroy() {
        SetDestroy();
    }
}
