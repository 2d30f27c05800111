/*
 * Serializable stats for one hero or enemy, filled from the XML assets or by
 * GlobalDataKeeper.AddHero. The Cur properties return the stored fields as they are. isHero checks
 * whether heroName is a key in GlobalDataKeeper.heroes.
 */
using System;
using UnityEngine;

[Serializable]
public class HeroStats
{
		public string heroName;

		public int level;
		public int experience;

		public int health;
		public float baseDamage;
		public float armor;

		public float movingSpeed;
		public float attackDelay;

		public bool isCanFly;

		public HeroStats ()
		{
				level = 1;
				experience = 0;
				
				health = 0;
				baseDamage = 0;
				armor = 0;
				movingSpeed = 0;
				attackDelay = 0;
				isCanFly = false;
		}



		public bool isHero {
				get {
						return GlobalDataKeeper.heroes.ContainsKey(heroName);
				}
		}

		public int CurHealth {
				get {
						return health;
				}
		}


		public float CurDamage {
				get {
						return baseDamage;
				}

		}

		public float CurMovingSpeed {
				get {
						return movingSpeed;
				}

		}

		public void AddExperience(int exp)
		{
		}
}
