using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the heroes that enemies hunt. At the start of a level these are the prefabs of the heroes
/// in the player's slots that are not dead; FillGrid then puts an instance in place of each.
/// </summary>
public class EnemyController : MonoBehaviour
{
	public static EnemyController runtime;

	public List<MovingTurret> targets;

	void Awake()
	{
		runtime = this;
		targets = RuntimeGDK.runtime.heroesPrefabs.Where(a => RuntimeGDK.runtime.heroSlotsHeroes.Any(b => b.ToString() == a.name)
		                                                    && !RuntimeGDK.runtime.isHeroDead(a.name)).ToList();
	}

	void OnDestroy()
	{
		if (runtime == this)
			runtime = null;
	}
}
