/*
 * Slows units in range for as long as they stay. Each unit the base trap adds is paired with its
 * SlowBuff. When the unit has none, one is added with damage as the percent and this trap's
 * duration. Every frame the buff delay of each tracked unit is reset. A unit that leaves is
 * dropped from the list, so its buff then runs out on its own timer; Attack does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SlowTrap : BaseTrap {
    
    public class AffectedTurret {
        public MovingTurret turret;
        public SlowBuff buff;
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

        cur.buff = otherTurret.GetComponent<SlowBuff>();
        if (cur.buff == null) {
            cur.buff = otherTurret.gameObject.AddComponent<SlowBuff>();
            // damage serves as the slow percent; for example, 30 removes 30% of the unit's initial
            // speed.
            cur.buff.slowPercent = damage;
            cur.buff.duration = duration;
        }

        affectedTurrets.Add(cur);
    }

    protected override void RemoveTurret(MovingTurret otherTurret, bool isSuicide) {
        base.RemoveTurret(otherTurret, isSuicide);

        AffectedTurret curTurret = affectedTurrets.FirstOrDefault(a => a.turret == otherTurret);
        affectedTurrets.Remove(curTurret);
    }

    protected override void Update() {
        base.Update();

        foreach (AffectedTurret affected in affectedTurrets) {
            affected.buff.ResetDelay();
        }
    }

    protected override void Attack() { }

}
