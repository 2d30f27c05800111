/*
 * Keeps the first instance in the static runtime field and, in Awake, indexes allTraps by each
 * trap's BaseTrap type. getTrapsByType answers lookups from that index, so it only gives typed
 * results once Awake has run. A later instance that finds runtime taken destroys its whole
 * GameObject, and OnDestroy frees the slot only for the kept one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StuffContainer : MonoBehaviour {

    public List<Transform> allTraps;
    public Transform trap1CreateEffect;
    public Transform trap9CreateEffect;

    /// <summary>
    /// Filled only in the kept instance's Awake, one list per trap type in allTraps order.
    /// </summary>
    private Dictionary<TrapType, List<Transform>> trapsByType = new Dictionary<TrapType, List<Transform>>();

    public static StuffContainer runtime;
    /// <summary>
    /// Clears the static reference, when it is this container, so a later scene's container can
    /// take over.
    /// </summary>
    void OnDestroy()
    {
        if (runtime == this)
        {
            runtime = null;
        }
    }

    void Awake()
    {
        if (runtime == null)
        {
            runtime = this;

            foreach (Transform trap in allTraps)
            {
                // Every entry in allTraps needs a BaseTrap. GetComponent returns null otherwise,
                // and reading curTrapType then throws.
                BaseTrap bt = trap.GetComponent<BaseTrap>();

                if (trapsByType.ContainsKey(bt.curTrapType))
                {
                    trapsByType[bt.curTrapType].Add(trap);
                }
                else
                {
                    trapsByType.Add(bt.curTrapType,new List<Transform>(){trap});
                }
            }
        }
        else
        {
            // This removes the whole GameObject, including any other components on it.
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// None and unregistered types get a fresh empty list. All returns the allTraps list itself,
    /// and known types return the stored list, so callers that change these lists change the
    /// container's data.
    /// </summary>
    public List<Transform> getTrapsByType(TrapType type)
    {
        if (type == TrapType.None)
        {
            return new List<Transform>();
        }

        if (type == TrapType.All)
        {
            return allTraps;
        }

        if (!trapsByType.ContainsKey(type))
        {
            return new List<Transform>();
        }

        return trapsByType[type];
    }

}
