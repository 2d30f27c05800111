/*
 * Keeps units in range grounded and slowed. When the base trap adds a unit, a DisableFlyBuff and a
 * SlowBuff are fetched from it, or added with this trap's duration, with the slow percent taken
 * from damage. Each frame both buffs' delays are reset, so they last while the unit stays and run
 * out on their own after it leaves. Attack is empty, so the trap acts only through these buffs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DisableFlyTrap : BaseTrap {

    public static List<MovingTurret> allTurrets = new List<MovingTurret>();
    public static bool isSoundPlaying = false;
    public class AffectedTurret {
        public MovingTurret turret;
        public DisableFlyBuff buff;
        public SlowBuff slowBuff;
    }

    List<AffectedTurret> affectedTurrets;

    public float duration = 10;

    protected override void Start() {
        base.Start();
        affectedTurrets = new List<AffectedTurret>();
    }

    protected override void AddTurret(MovingTurret otherTurret, bool isSuicide) {
        base.AddTurret(otherTurret, isSuicide);

        AffectedTurret cur = new AffectedTurret();
        cur.turret = otherTurret;

        cur.buff = otherTurret.GetComponent<DisableFlyBuff>();
        // A buff the unit already has is reused as it is, keeping its own duration and percent.
        cur.slowBuff = otherTurret.GetComponent<SlowBuff>();

        if (cur.buff == null) {
            cur.buff = otherTurret.gameObject.AddComponent<DisableFlyBuff>();
            cur.buff.duration = duration;
        }

        if (cur.slowBuff == null) {
            cur.slowBuff = otherTurret.gameObject.AddComponent<SlowBuff>();
            cur.slowBuff.slowPercent = damage;
            cur.slowBuff.duration = duration;
        }

        affectedTurrets.Add(cur);
    }

    protected override void RemoveTurret(MovingTurret otherTurret, bool isSuicide) {
        base.RemoveTurret(otherTurret, isSuicide);

        AffectedTurret curTurret = affectedTurrets.FirstOrDefault(a => a.turret == otherTurret);
        // Every entry is a new object, so removing the null from FirstOrDefault leaves the list
        // unchanged for an untracked unit.
        affectedTurrets.Remove(curTurret);
    }

    protected override void Update() {
        base.Update();

        foreach (AffectedTurret affected in affectedTurrets) {
            affected.buff.ResetDelay();
            affected.slowBuff.ResetDelay();
        }
    }

    protected override void Attack() {}

}
