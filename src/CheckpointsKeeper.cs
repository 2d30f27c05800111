/*
 * Builds checkpoints from the live level controllers and keeps the static checkpoints list,
 * loading it from and saving it to disk. createCheckpoint only reads game state, while
 * applyCheckpoint records the choice and reloads the scene. The list must be set by load or
 * copyFromResources before code reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the checkpoint list in memory and moves it to and from an XML file under the persistent
/// data path. The same file name, without its extension, is used for the Resources asset in
/// copyFromResources.
/// </summary>
public static class CheckpointsKeeper {
	static string xmlFilename = @"checkpoints.xml";

	public static Checkpoints checkpoints;

    #region public methods

    /// <summary>
    /// Trap hp is -1 unless the trap has a MovingTurret. trapIndex is the position in TrapKeeper's
    /// list whose name matches the instance name with "(Clone)" removed, or -1 when nothing
    /// matches. Gates and spawn crystals must carry a MovingTurret, because their health is read
    /// without a null check.
    /// </summary>
    public static Checkpoint createCheckpoint(string name = "#undef")
    {
        Checkpoint checkpoint = new Checkpoint();

        checkpoint.name = name;

        checkpoint.level = Common.getLoadedLevelInfo().levelNum;
        checkpoint.mode = Common.getLoadedLevelInfo().mode;
        checkpoint.lives = TempLevelController.runtime.lives;
        checkpoint.money = TempLevelController.runtime.money;
        checkpoint.waveNum = SpawnController.runtime.curWave;
        checkpoint.traps = new List<CheckpointTrapInfo>();

        foreach (var curTrap in TempLevelController.runtime.traps)
        {
            CheckpointTrapInfo trapInfo = new CheckpointTrapInfo();

            trapInfo.isBroken = curTrap.isBroken;
            trapInfo.wasActivated = curTrap.wasActivated;
            trapInfo.cellCoords = new Vector2(curTrap.curCell.node.x, curTrap.curCell.node.y);

            trapInfo.hp = -1;
            if (curTrap.gameObject.GetComponent<MovingTurret>() != null)
            {
                trapInfo.hp = curTrap.GetComponent<MovingTurret>().health;
            }

            // Unity names spawned copies "Name(Clone)", so stripping that suffix recovers the
            // prefab name to match.
            trapInfo.trapIndex = TrapKeeper.runtime.Traps.ToList().FindIndex(a => a.name == curTrap.gameObject.name.Replace("(Clone)", string.Empty));

            checkpoint.traps.Add(trapInfo);
        }

		checkpoint.gates = new List<CheckpointGateInfo>();

		foreach (var curGate in TempLevelController.runtime.gates)
		{
			CheckpointGateInfo gateInfo = new CheckpointGateInfo();

			gateInfo.wasActivated = curGate.wasActivated;
			gateInfo.isClosed = curGate.isClosed;
			gateInfo.hp = curGate.gameObject.GetComponent<MovingTurret>().health;
			gateInfo.cellCoords = new Vector2(curGate.curCell.node.x, curGate.curCell.node.y);

            checkpoint.gates.Add(gateInfo);
		}

		checkpoint.spawnCrystals = new List<CheckpointSpawnCrystalInfo>();

		foreach (var curSpawnCrystal in TempLevelController.runtime.spawnCrystals)
		{
			CheckpointSpawnCrystalInfo spawnCrystalInfo = new CheckpointSpawnCrystalInfo();

			spawnCrystalInfo.curSpawnDelay = curSpawnCrystal.curSpawnDelay;
			spawnCrystalInfo.delayCounter = curSpawnCrystal.delayCounter;
			spawnCrystalInfo.spawnedMobsCount = curSpawnCrystal.spawnedMobsCount;
			spawnCrystalInfo.totalTimeSinceCreate = curSpawnCrystal.totalTimeSinceCreate;
			spawnCrystalInfo.health = curSpawnCrystal.GetComponent<MovingTurret>().health;
			// Crystals copy coordinates from their own info instead of reading a cell node, unlike
			// traps and gates.
			spawnCrystalInfo.cellCoords = curSpawnCrystal.info.cellCoords;

			checkpoint.spawnCrystals.Add(spawnCrystalInfo);
		}

        return checkpoint;
    }

    /// <summary>
    /// Returns null when no object has that name or the object is inactive; otherwise it records
    /// health and the current cell.
    /// </summary>
    private static CheckpointHeroInfo getHeroInfo(string heroName)
    {
        CheckpointHeroInfo heroInfo = null;

        var hero = GameObject.Find(heroName);

		if (hero != null && hero.activeSelf)
		{
			var movingTurret = hero.GetComponent<MovingTurret>();

			heroInfo = new CheckpointHeroInfo();
			heroInfo.name = heroName;
			heroInfo.hp = movingTurret.health;
			heroInfo.cellCoords = new Vector2(movingTurret.moveObject.CurrentCell.node.x, movingTurret.moveObject.CurrentCell.node.y);
		}

        return heroInfo;
    }

    /// <summary>
    /// Restores no objects itself: it stores the checkpoint in selectedCheckpoint and reloads the
    /// current scene.
    /// </summary>
    public static void applyCheckpoint(Checkpoint checkpoint)
    {
        Common.getLevelsInfoKeeper().selectedCheckpoint = checkpoint;
        Application.LoadLevel(Application.loadedLevel);
    }

	private static string xmlFilePath 
	{
		get
		{
			return Application.persistentDataPath + "/" + xmlFilename;
		}
	}

	public static void load()
	{
		// A missing file gives an empty list rather than null.
		if (!File.Exists(xmlFilePath))
		{
			checkpoints = new Checkpoints();
            checkpoints.checkpoints = new List<Checkpoint>();

			return;
		}

		XmlSerializer deserializer = new XmlSerializer(typeof(Checkpoints));

		TextReader textReader = new StreamReader(xmlFilePath);

		// "as" leaves checkpoints null if the root is not a Checkpoints element; malformed XML
		// throws instead, after the file is closed.
		try
		{
			checkpoints = deserializer.Deserialize(textReader) as Checkpoints;
		}
		finally
		{
			textReader.Close();
		}
	}

	public static void save()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(Checkpoints));

		// Passing false overwrites the file instead of appending to it.
		TextWriter textWriter = new StreamWriter(xmlFilePath, false);

		serializer.Serialize(textWriter, checkpoints);

		textWriter.Close();
	}

	/// <summary>
	/// Replaces the in-memory list with the bundled resource, then save writes it over the file on
	/// disk.
	/// </summary>
	public static void copyFromResources()
	{
		TextAsset data = Resources.Load(Path.GetFileNameWithoutExtension(xmlFilename)) as TextAsset;

		XmlSerializer deserializer = new XmlSerializer(typeof(Checkpoints));

		StringReader reader = new StringReader(data.text);

		checkpoints = deserializer.Deserialize(reader) as Checkpoints;

		reader.Close();

		save();
	}

    #endregion
}
