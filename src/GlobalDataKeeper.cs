/*
 * Static store of player progress and character stats, shared by every caller. Load reads progress
 * from PlayerPrefs once per session and Save writes it back. Init calls Load, then fills the
 * heroes and enemies dictionaries from XML text assets in Resources, and uses hard-coded stats
 * when an asset is missing. HeroStats.isHero looks names up in heroes, so it reports false until
 * Init has run.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class GlobalDataKeeper
{
	public const int randomTipsCount = 10;
	public static int currentLevelNum = 1;

	public static int goldCount; // сколько денег сейчас

	public static bool isFromMenu = false; // было ли открытие игры из меню (например компа)

	public static List<string> shownMobs; // запоминаем какие юниты были открыты
	public static List<string> shownTraps; // запоминаем какие ловушки были открыты
	public static List<HeroName> boughtHeroes; // запоминаем какие герои были куплены

	public static List<int> dialogsCompletedLevelNumbers;

	public static bool wasInited = false;

	public static Dictionary<string, HeroStats> heroes = new Dictionary<string, HeroStats>();
	public static Dictionary<string, HeroStats> enemies = new Dictionary<string, HeroStats>();

	public static List<int> boughtUpgrades = new List<int>();
	public static List<int> boughtUpgradesSteps = new List<int>();

	/// <summary>
	/// Keeps Load from running twice, so in-memory progress is never replaced by the saved values
	/// again.
	/// </summary>
	public static bool isLoaded = false;
	public static void Load ()
	{
		if ( isLoaded ) {
			return;
		}

		isLoaded = true;

		// The second argument is the amount a player starts with when no gold has ever been saved.
		goldCount = PlayerPrefs.GetInt("goldCount", 100100000);
		shownMobs = PlayerPrefsX.GetStringArray ("shownMobs").ToList();
		shownTraps = PlayerPrefsX.GetStringArray ("shownTraps").ToList();
		 
		var tmpHeroes = PlayerPrefsX.GetStringArray ("boughtHeroes").ToList();
		boughtHeroes = new List<HeroName>();
		foreach ( var curHero in tmpHeroes ) {
			// Enum.Parse throws ArgumentException when a saved name matches no HeroName member,
			// which stops the rest of Load after isLoaded is already true.
			HeroName curHeroE = (HeroName)Enum.Parse(typeof(HeroName), curHero);
			boughtHeroes.Add(curHeroE);
		}
		// Ensures a fresh save owns at least the Archer.
		if ( boughtHeroes.Count == 0 ) {
			boughtHeroes.Add(HeroName.Archer);
		}

		// boughtUpgrades and boughtUpgradesSteps are parallel lists: index i of the steps list
		// belongs to the upgrade id at index i of the ids list. Both must grow together, as the
		// defaults below do.
		boughtUpgrades = PlayerPrefsX.GetIntArray ("boughtUpgrades").ToList ();
		boughtUpgradesSteps = PlayerPrefsX.GetIntArray ("boughtUpgradesSteps").ToList();

		dialogsCompletedLevelNumbers = PlayerPrefsX.GetIntArray ("dialogsCompletedLevelNumbers").ToList();

		//ositraps
		if ( !boughtUpgrades.Contains(9) ) {
			boughtUpgrades.Add(9);
			boughtUpgradesSteps.Add(1);
		}
		//lightning trap
		if ( !boughtUpgrades.Contains(14) ) {
			boughtUpgrades.Add(14);
			boughtUpgradesSteps.Add(1);
		}

		// Defaults to 1, the field's initial value, when the key was never saved.
		currentLevelNum = PlayerPrefs.GetInt("currentLevelNum", 1);
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("goldCount", goldCount);
		// Null or empty lists are not written, so whatever was stored earlier under that key stays
		// in PlayerPrefs.
		if ( shownMobs != null && shownMobs.Count > 0 ) {
			PlayerPrefsX.SetStringArray("shownMobs", shownMobs.ToArray());
		}
		if ( shownMobs != null && shownTraps.Count > 0 ) {
			PlayerPrefsX.SetStringArray("shownTraps", shownTraps.ToArray());
		}
		if ( boughtHeroes != null && boughtHeroes.Count > 0 ) {
			List<string> tmpHeroes = new List<string>();
			// Heroes are stored by enum name, matching the Enum.Parse in Load.
			foreach ( var curHero in boughtHeroes ) //в сторону string перевели
				tmpHeroes.Add(curHero.ToString());
			PlayerPrefsX.SetStringArray("boughtHeroes", tmpHeroes.ToArray());
		}

		if ( boughtUpgrades != null && boughtUpgrades.Count > 0 ) {
			PlayerPrefsX.SetIntArray("boughtUpgrades", boughtUpgrades.ToArray());
			PlayerPrefsX.SetIntArray("boughtUpgradesSteps", boughtUpgradesSteps.ToArray());

		}

		if ( dialogsCompletedLevelNumbers != null && dialogsCompletedLevelNumbers.Count > 0 ) {
			PlayerPrefsX.SetIntArray("dialogsCompletedLevelNumbers", dialogsCompletedLevelNumbers.ToArray());
		}

		PlayerPrefs.SetInt("currentLevelNum", currentLevelNum);
	}

	public static void Init()
	{
		// The whole body runs once per session. Later calls do nothing, even if the stats have
		// changed.
		if ( !wasInited ) {


			Load();
			wasInited = true;

			// readCharsParams returns null only when the Resources asset is missing, and the
			// values below are used then. An existing XML replaces them entirely.
			heroes = readCharsParams("heroes");
			if ( heroes == null ) {
				heroes = new Dictionary<string, HeroStats>();
				AddHero(true, "Barbarian", 1f, 20f, 80, 40f, 0.4f);
				AddHero(true, "Archer", 1f, 30f, 65, 70f, 0.75f);
				AddHero(true, "Mage", 2f, 10f, 50, 40f, 0.75f);
				AddHero(true, "Cleric", 1f, -30f, 50, 70f, 0.75f);
				AddHero(true, "Knight", 1f, 20f, 80, 70f, 0.4f);

			}
			//Add new characters here is than not in the xml
			enemies = readCharsParams("enemies");

			if ( enemies == null ) {
				enemies = new Dictionary<string, HeroStats>();

				AddHero(false, "GoblinThief", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "GoblinSword", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "GoblinBomb", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "Bear", 10f, 5f, 250, 40f, 1f);
				AddHero(false, "Skeleton", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "SkeletonWarrior", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "Rogue", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "Ork", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "zombie", 5f, 5f, 19, 60f, 1f);
				AddHero(false, "DarkPriestess", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "GoblinShaman", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "Demonessa", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "Lich", 15f, 1f, 69, 50f, 1f);
				AddHero(false, "RogueArcher", 15f, 1f, 69, 50f, 1f);
			}

			// SpawnCrystal is added even when the enemies XML exists without it, so enemies always
			// contains it after Init.
			if ( !enemies.ContainsKey("SpawnCrystal") ) {
				AddHero(false, "SpawnCrystal", 0f, 0, 100, 0f, 0f);
			}

			wasInited = true;

			// Item bonuses are applied only when that runtime instance already exists.
			if ( ItemsKeeper.runtime != null ) {
				ItemsKeeper.runtime.ApplyItems();
			}
		}
	}

	/// <summary>
	/// Builds a HeroStats from the arguments, with level 1 and experience 0 from its constructor,
	/// and adds it to heroes or enemies. Dictionary.Add throws on a name that is already present.
	/// </summary>
	static void AddHero(bool isHero, string name, float armor, float baseDamage, int health, float movingSpeed, float attackDelay)
	{
		var herostat = new HeroStats();

		herostat = new HeroStats();
		herostat.heroName = name;
		herostat.armor = armor;
		herostat.baseDamage = baseDamage;
		herostat.health = health;
		herostat.movingSpeed = movingSpeed;
		herostat.attackDelay = attackDelay;

		if ( isHero )  {
			heroes.Add(herostat.heroName, herostat);	
		} else {
			enemies.Add(herostat.heroName, herostat);
		}
	}

	public static void saveParams()
	{
		writeCharsParams(heroes, "heroes");
		writeCharsParams(enemies, "enemies");
	}

	/// <summary>
	/// Loads the TextAsset named "stats_" plus the postfix, for example stats_heroes, deserializes
	/// it as XML_Stats and keys each entry by heroName. Two entries with the same heroName make Add
	/// throw.
	/// </summary>
	private static Dictionary<string, HeroStats> readCharsParams(string filenamePostfix)
	{
		Dictionary<string, HeroStats> rez = null;

		string key = "stats_" + filenamePostfix;

		TextAsset textAsset = (TextAsset)Resources.Load(key, typeof(TextAsset)) as TextAsset; //загрузили данные из resources

		if ( textAsset != null ) {
			rez = new Dictionary<string, HeroStats>();

			XmlSerializer serializer = new XmlSerializer(typeof(GlobalDataKeeper.XML_Stats));
			StringReader reader = new StringReader(textAsset.ToString ());
			XmlTextReader xml_reader = new XmlTextReader(reader);
			// Stops the reader from resolving external DTDs or entities that the text may
			// reference.
			xml_reader.XmlResolver = null;
			XML_Stats tmp_XML_Data2 =  serializer.Deserialize(xml_reader) as XML_Stats;

			xml_reader.Close();
			reader.Close();

			tmp_XML_Data2.stats.ForEach((HeroStats a) => { 
				rez.Add(a.heroName, a);
			});
		}
		return rez;
	}



	private static void writeCharsParams(Dictionary<string, HeroStats> charsParams, string filenamePostfix)
	{
	}

	/// <summary>
	/// Root type the serializer maps the XML onto. The stats list holds one element per character.
	/// </summary>
	[System.Serializable]
	public class XML_Stats
	{
		public List<HeroStats> stats;
	}


}
