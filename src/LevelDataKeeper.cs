/*
 * Applies a hero's item modifiers to its stats and attack, and accumulates level-wide bonuses in
 * static fields. Because InitItems adds to those statics, each hero's share stacks on what earlier
 * heroes contributed. LDKInit zeroes two of them, so values from a previous run persist unless it
 * runs first.
 */
using UnityEngine;
using System;

public class LevelDataKeeper : MonoBehaviour {

	public static int bonusGoldPer_5_Kill = 0;

	public static float slowParamFastMobs;

	public static int mobsKilledIn_5;

	public static void LDKInit()
	{
	
	bonusGoldPer_5_Kill = 0;
		slowParamFastMobs = 0;
	
	}
	
	
	public static void InitItems(MovingTurret hero)
	{
		if (ItemsKeeper.runtime == null)
		{	
			return;
		}
		
		// The hero GameObject's name must match a HeroName member, because Enum.Parse throws
		// otherwise.
		if (!ItemsKeeper.runtime.heroModifyers.ContainsKey((HeroName)Enum.Parse(typeof(HeroName),hero.name)))
		{
			return;
		}
		
	
		BaseAttack attack = hero.GetComponentInChildren<BaseAttack>();
		ItemModifyers modifier = ItemsKeeper.runtime.heroModifyers[(HeroName)Enum.Parse(typeof(HeroName),hero.name)];
	 
		//ADDING
		
		bonusGoldPer_5_Kill += modifier.bonusGoldPer_5_Kill;
		slowParamFastMobs += modifier.slowParamFastMobs;
		//MULTS
		
		hero.Speed += hero.InitSpeed * modifier.bonusMS;
		hero.health += modifier.bonusHP_abs;
		hero.regenPerSec += modifier.regenHP_percent;
		hero.resurrectTimes += modifier.resurrectTimes;
		hero.reflectionValue += modifier.dmgReturnPercent;
		
		attack.damage += modifier.bonusDmg_abs;
		attack.critChance += modifier.critChance;
		attack.slowPercent += modifier.slowPercent;
		attack.slowTime += modifier.slowTime;
		attack.stunTime += modifier.stunTime;
		attack.stunPercent += modifier.stunPercent;
		// Attack speed shortens the delay by a fraction of the initial delay: initialDelay 1 with
		// bonusAS 0.25 subtracts 0.25. Splash on the next line is replaced, not added.
		attack.delay -= attack.initialDelay * modifier.bonusAS;
		attack.splashValue = modifier.splashPercent;
		
		
		for (int i = 0; i < modifier.damageInc.Count; i++)
		{
			string _mob = modifier.damageInc[i].mob.ToString();
			
			// Per-mob bonuses are keyed by the mob's string name and summed when the key already
			// exists.
			if(!attack.bonusDamageByMob.ContainsKey(_mob))
			{
				attack.bonusDamageByMob.Add(_mob, modifier.damageInc[i].damageIncreasing);
				continue;
			}
				attack.bonusDamageByMob[_mob] += modifier.damageInc[i].damageIncreasing;
		}
	}
	
}
