/*
 * Keeps one lazily created service holding a fixed list of achievements, and passes each reported
 * event to the first unfinished item of that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


    public class AchivementService
    {
        private static AchivementService _instance;
        List<AchieveItem> achieve;

        public static AchivementService instance
        {
            get
            {
                // The first access builds the instance, so the saved state of every achievement is
                // read from PlayerPrefs at that moment.
                if (_instance == null)
                {
                    _instance = new AchivementService();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The second argument is how many Activate calls complete the achievement.
        /// </summary>
        public AchivementService()
        {
            // Each type appears only once here, so Activate's first-match search finds at most one
            // item per type. For example, kill15 needs fifteen reported kills before it is saved
            // as done.
            achieve = new List<AchieveItem>()
            { 
                new AchieveItem(AchiveType.kill15, 15),
                new AchieveItem(AchiveType.killBomder, 1),
                new AchieveItem(AchiveType.upgradeTrap, 1),
                new AchieveItem(AchiveType.set10traps, 10),
                new AchieveItem(AchiveType.repair5doors, 5),
                new AchieveItem(AchiveType.set3tirs, 3),
                new AchieveItem(AchiveType.kill10Bear,10),
                new AchieveItem(AchiveType.killBoss, 1),
                new AchieveItem(AchiveType.kill100, 100),
                new AchieveItem(AchiveType.kill10Bandit, 10),
                new AchieveItem(AchiveType.dontMove, 1),
                new AchieveItem(AchiveType.withoutTraps, 1),
				new AchieveItem(AchiveType.allClothing, 1),
				new AchieveItem(AchiveType.repair5Kapkan, 5),
				new AchieveItem(AchiveType.heroDead, 1),
				new AchieveItem(AchiveType.livel1of15, 1),
				new AchieveItem(AchiveType.buy3Hero, 1),
				new AchieveItem(AchiveType.killWhiteBearByHero, 1),
				new AchieveItem(AchiveType.kill5byDinamite, 5),
				new AchieveItem(AchiveType.kill5Boss, 5)
            };
        }

        public void Activate(AchiveType type)
        {
			foreach (AchieveItem achev in achieve)
            {
				// Finished items are passed over. A type with no item, or only a finished one, is
				// ignored. The return stops the search after a single item has been advanced.
				if (achev.Type == type && !achev.isDone)
                {
					achev.Activate();
					return;
                }
            }
        }
    }
