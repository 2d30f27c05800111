/*
 * Speeds up every attack of the buffed unit for the buff's lifetime by shortening each attack's
 * delay and raising its animation speed by atkSpeedIncPercent, recording the exact amounts so
 * EndBuff can give them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackSpeedBuff : BaseBuff
{
	public float atkSpeedIncPercent = 30f;      
	
	/// <summary>
	/// Per attack: x is the delay that was removed and y the animation speed that was added.
	/// </summary>
	Dictionary<BaseAttack, Vector2> absAtkSpeedIncValues;
    protected override void SetBuff()
	{
		AttackController attackCtrl = target.attackController;
		if ( attackCtrl == null )
		{
			EndBuff();
			return;
		}

		base.SetBuff();

		absAtkSpeedIncValues = new Dictionary<BaseAttack, Vector2>();
		foreach (var attackData in attackCtrl.allAttacks) 
		{
			// Example: a delay of 2 at 30% gives 0.6, leaving 1.4; the Min caps the cut at the
			// whole delay when the percent is above 100.
			float absDelay = attackData.delay * atkSpeedIncPercent * 0.01f;
			absDelay = Mathf.Min( absDelay, attackData.delay );

			float absAnimSpeed = 0f;
			if ( attackData.anim != null )
			{
				absAnimSpeed = attackData.anim.speed * atkSpeedIncPercent * 0.01f;
			}

			absAtkSpeedIncValues.Add( attackData, new Vector2( absDelay, absAnimSpeed ) );

			attackData.delay -= absDelay;
			if ( attackData.delay == 0f )
				attackData.delay = 0.00001f; // avoid being exactly 0

			if ( attackData.anim != null )
			{
				attackData.anim.speed += absAnimSpeed;
			}
		}
	}

	protected override void EndBuff()
	{
		if ( absAtkSpeedIncValues != null )
		{
			foreach (var kvp in absAtkSpeedIncValues)
			{
				if ( kvp.Key == null )
					continue;

				kvp.Key.delay += kvp.Value.x;

				if ( kvp.Key.anim != null )
				{
					kvp.Key.anim.speed -= kvp.Value.y;
				}
			}
		}

		base.EndBuff();
	}	  
}
