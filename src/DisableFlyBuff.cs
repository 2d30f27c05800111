/*
 * Grounds the target while active: it saves isCanFly, clears it and forces a path recalculation,
 * then restores the saved value when the buff ends.
 */
using UnityEngine;

public class DisableFlyBuff : BaseBuff {

    public bool cached_isCanFly;

    protected override void SetBuff()
    {
        base.SetBuff();
        cached_isCanFly = target.moveObject.isCanFly;
        target.moveObject.isCanFly = false;
        target.moveObject.isForceRecalcPath = true;
    }

    protected override void EndBuff() {
        target.moveObject.isCanFly = cached_isCanFly;
        base.EndBuff();
    }
}
