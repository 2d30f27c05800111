/*
 * Raises movement speed by speedUpPercent of the initial speed, e.g. 4 at 30% adds 1.2, and
 * removes the same amount when the buff ends.
 */
using UnityEngine;

public class SpeedBuff : BaseBuff
{
	public float speedUpPercent = 30f;
		
	float absSpeedUpValue;

	protected override void SetBuff()
	{			
		base.SetBuff();
		
		absSpeedUpValue = target.moveObject.initialSpeed * speedUpPercent * 0.01f;
		target.moveObject.speed += absSpeedUpValue;
	}
	
	protected override void EndBuff ()
	{
		target.moveObject.speed -= absSpeedUpValue;
		
		base.EndBuff();
	}	
}
