using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[System.Serializable]
public class ItemModifyers {
	/// <summary>
	/// Extra gold for every fifth kill.
	/// </summary>
	public int bonusGoldPer_5_Kill;

	/// <summary>
	/// Percentage by which fast runners are slowed.
	/// </summary>
	public float slowParamFastMobs; //замедляет бегунов на этот процент

	public float bonusHP_abs;
	public float bonusDmg_abs;
	public float regenHP_percent;

	public float critChance; //шанс нанести крит

	public float slowPercent; // шанс, по которому при атаке замедляет врага
	public float slowTime; // время, на которое замедляет врага

	public float stunPercent; // шанс, по которому при атаке оглушает врага
	public float stunTime; // время, на которое оглушает врага

	public float bonusAS; // бонусная скорость атаки в %

	public float bonusMS; // бонус к скорости перемещения в %

	/// <summary>
	/// Fraction of damage carried over to nearby enemies.
	/// </summary>
	public float splashPercent; // сколько урона переносится на врагов рядом

	/// <summary>
	/// Number of times the hero can come back to life.
	/// </summary>
	public int resurrectTimes; // сколько раз герой воскрешается

	public float dmgReturnPercent; // процент урона, который возвращается атакующему в ближнем бою

	public List<DamageIncreaseByMob> damageInc = new List<DamageIncreaseByMob>(); // процент увеличения урона по юнитам

	public float attackItemModifyValue;
	public float defenseItemModifyValue;

}

[System.Serializable]
public class DamageIncreaseByMob {
	public Enemies mob;
	public float damageIncreasing;
}

[System.Serializable]
public class PotionModifyers {

	/// <summary>
	/// Explicit values keep serialized potions stable if members are reordered.
	/// </summary>
	public enum PotionSize {
		Small = 0,
		Medium = 1,
		Normal = 2,
		Big = 3,
	}

	/// <summary>
	/// Explicit values for the same reason as PotionSize.
	/// </summary>
	public enum PotionType {
		AtkSpeed = 0,
		Damage = 1,
		Invulnerable = 2,
		Life = 3,
		MovingSpeed = 4,
		Invisible = 5,
		Freeze = 6,
	}

	public float duration;
	public float power;
	public PotionType type;
	public PotionSize size;
	
}
