/*
 * Adds a flat damageIncAbs to every attack of the buffed unit and subtracts the recorded amount
 * from each attack when the buff ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageIncreaseBuff : BaseBuff
{
	public float damageIncAbs = 30f;
	
	Dictionary<BaseAttack, float> absDamageIncValues;
	
	protected override void SetBuff()
	{
		AttackController attackCtrl = target.attackController;
		// Without an attack controller the buff ends at once, before any effect is created or any
		// damage is changed.
		if ( attackCtrl == null )
		{
			EndBuff();
			return;
		}

		base.SetBuff();

		absDamageIncValues = new Dictionary<BaseAttack, float>();
		foreach (var attackData in attackCtrl.allAttacks) 
		{													
			float damageInc = damageIncAbs;			
			absDamageIncValues.Add( attackData, damageInc );

			attackData.damage += damageInc;
		}
	}
	
	protected override void EndBuff()
	{
		if ( absDamageIncValues != null )
		{
			foreach (var kvp in absDamageIncValues)
			{
				if ( kvp.Key == null )
					continue;

				kvp.Key.damage -= kvp.Value;
			}
		}
		
		base.EndBuff();
	}	  
}
