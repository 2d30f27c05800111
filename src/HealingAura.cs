/*
 * Heals each turret the aura is applied to by healthPerSecond times the elapsed deltaTime.
 */
using UnityEngine;

public class HealingAura : BaseAura {
	#region public variables
	public float healthPerSecond;
	#endregion

	#region standart methods

    protected override void applyAura(MovingTurret turret, float deltaTime) {
      turret.Heal (healthPerSecond * deltaTime);
    }
	#endregion
}
