/*
 * Sets the turret's isInvulnerable flag when the buff starts and clears it when the buff ends.
 */
using UnityEngine;

public class InvulnerableBuff : BaseBuff
{
	protected override void SetBuff() 
	{
		base.SetBuff ();
		target.isInvulnerable = true;
	}
	
	protected override void EndBuff()
	{
		target.isInvulnerable = false;

		base.EndBuff ();
	}	
}
