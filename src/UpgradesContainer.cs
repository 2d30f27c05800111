/*
 * In the editor only, refreshes each upgrade's inspector label every frame from its type; for
 * example, a type with value 3 gets "(03) " followed by its name. step is runtime state that is
 * not serialized.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UpgradesContainer : MonoBehaviour {
	public List<Upgrade> upgrades;

	void Update(){	
		if(Application.isPlaying == false && upgrades != null)
			upgrades.ForEach(a => {
				a.editor_name = "(" + ((int)(a.type)).ToString("D2") + ") " + a.type.ToString();	
			});
	}
}

[System.Serializable]
public class Upgrade{
	[HideInInspector] public string editor_name;
	public TrapsUpgrades type;
	public List<int> prices;
	public List<TrapsUpgrades> previousUpgrades;
	public List<int> valuesBySteps;

	[System.NonSerialized] public int step;
}
