/*
 * Single scene-wide keeper of the trap prefabs for the selected level mode, plus the loaded gate
 * and spawn-crystal prefabs. Awake registers the instance and picks the prefab array by mode.
 * Start then groups the usable prefabs by trap type and rebuilds the traps saved in the selected
 * checkpoint. Every rebuilt trap is tied to its cell, listed in TempLevelController and parented
 * under one lazily created object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TrapKeeper : MonoBehaviour
{
    public static TrapKeeper runtime;

	public Transform broken;
	public Transform[] Traps;
	public Transform[] TrapsOneLife;
    public Transform[] TrapsUnique;

	[HideInInspector]
	public GameObject gatePrefab;

	[HideInInspector]
	public GameObject spawnCrystalPrefab;

    private Transform _trapsParent;

    private Dictionary<TrapType, List<Transform>> trapDictionary = new Dictionary<TrapType, List<Transform>>();

	[HideInInspector]
	public Transform[] curLevelTraps;

	/// <summary>
	/// Created on first use at the origin with identity rotation and unit scale, and created again
	/// if that object has been destroyed.
	/// </summary>
	public Transform trapsParent
	{
		get
		{
			if (_trapsParent == null)
			{
				_trapsParent = (new GameObject ("TrapsParent")).transform;
				_trapsParent.localPosition = Vector3.zero;
				_trapsParent.localRotation = Quaternion.identity;
				_trapsParent.localScale = Vector3.one;
			}

			return _trapsParent;
		}
	}

    private void OnDestroy()
    {
        // Only the registered instance clears runtime, so destroying a duplicate leaves the first
        // one in place.
        if (runtime == this)
        {
            runtime = null;
        }
    }

    void Awake()
    {
        
        // BEGIN: Singleton Pattern ------
        if (runtime != null)
        {
	        // Every later instance destroys its own GameObject at once, so only the first stays
	        // registered.
	        DestroyImmediate(gameObject);
	        return;
        }

        runtime = this;
        // END: Singleton Pattern ------

		gatePrefab = Resources.Load("Prefabs/Traps/Gates") as GameObject;
		var modInfo = Common.getLevelsInfoKeeper();
		switch (modInfo.selectedLevelModType)
		{

		case LevelModeType.Normal:
			{
				curLevelTraps = Traps;
			}
			break;
		
		case LevelModeType.OneLife:
			{
				curLevelTraps = TrapsOneLife;
			}
			break;

        case LevelModeType.Unique:
	        {
		        curLevelTraps = TrapsUnique;
	        }
	        break;

		// A mode not listed here leaves curLevelTraps unset.
		default:
			break;
		}

        spawnCrystalPrefab = Resources.Load("Prefabs/Enemies/SpawnCrystal") as GameObject;
	}

    private void Start()
    {
        // The All list collects every kept prefab in addition to the list for its own type.
        trapDictionary.Add(TrapType.All, new List<Transform>());

        foreach (var trap in curLevelTraps)
        {
            BaseTrap trapComp = trap.GetComponent<BaseTrap>();
            // A prefab tied to an upgrade is left out while that upgrade's current step is below
            // the required one: it needs step 2 and the player has 1, so it is skipped.
            if (trapComp.dependentFromUpgrade != TrapsUpgrades.None
                && RuntimeGDK.runtime.GetUpgradeStep(trapComp.dependentFromUpgrade) < trapComp.upgradeStep)
            {
                continue;
            }

            if (trapDictionary.ContainsKey(trapComp.curTrapType))
            {
                trapDictionary[trapComp.curTrapType].Add(trap);
            }
            else
                trapDictionary.Add(trapComp.curTrapType, new List<Transform>
                {
                    trap
                });
            trapDictionary[TrapType.All].Add(trap);
        }

		if (Common.getSelectedCheckpoint() != null)
		{
			foreach (CheckpointTrapInfo trapInfo in Common.getSelectedCheckpoint().traps)
			{
				Cell trapCell =
					FillGrid.runtime.grid.GetNodeAt((int)trapInfo.cellCoords.x, (int)trapInfo.cellCoords.y).nodeCell;
				// trapIndex indexes the full curLevelTraps array, not the filtered type lists.
				GameObject trapObject = createTrap(trapCell, curLevelTraps[trapInfo.trapIndex]);
				trapObject.GetComponent<BaseTrap>().isBroken = trapInfo.isBroken;
				trapObject.GetComponent<BaseTrap>().wasActivated = trapInfo.wasActivated;
				if (trapObject.GetComponent<MovingTurret>() != null)
					trapObject.GetComponent<MovingTurret>().healthToInitWith = trapInfo.hp;
			}
		}
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by a caller are seen by later callers; a
    /// type with no kept prefab gives null.
    /// </summary>
    public List<Transform> GetListOfTurret(TrapType type)
    {
        if (trapDictionary.ContainsKey(type))
        {
            return trapDictionary[type];
        }

        return null;
    }

    GameObject createTrap(Cell cell, Transform prefab_trap)
	{
		if (prefab_trap == null)
		{ 
			return null;
		}
		Transform t = Instantiate(prefab_trap) as Transform;
		// The price is added to the cell's trapPrice, not written over it.
		cell.trapPrice += t.GetComponent<BaseTrap> ().price;
		t.position = cell.transform.position;
        t.GetComponent<BaseTrap>().curCell = cell;
        cell.IsChosen = false;
        cell.trapType = t.GetComponent<BaseTrap>().upgradeTrapType;
		cell.trap = t.gameObject;
		TempLevelController.runtime.traps.Add (t.GetComponent<BaseTrap> ());
		t.parent = trapsParent;
		return t.gameObject;
	}
}
