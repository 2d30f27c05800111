/*
 * Registers itself as the static access point and collects markers that MarkerQuestItem held back.
 * It reveals them all on the first OnTutorNext, then unsubscribes so this happens once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarkersQuestController : MonoBehaviour {

	public static MarkersQuestController runtime;
	
	public TutorGUIWindow tutorController;
	
	public List<MarkerQuestItem> list = new List<MarkerQuestItem>();

	void Awake () {
		runtime = this;
	}
	
	void Start () {
		tutorController.OnTutorNext+=Check;
	}
	
	void Update () {
	
	}
	private void Check()
	{
		tutorController.OnTutorNext-=Check;
		foreach (MarkerQuestItem item in list)
		{
			item.EnableView();
		}
	}

	void OnDestroy()
	{
		tutorController.OnTutorNext-=Check;
	}
}
