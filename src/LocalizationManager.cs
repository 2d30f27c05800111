/*
 * Data holders for level dialogs: a component lists dialogs, each tied to a level number and made
 * of Replic entries.
 */
using UnityEngine;
using System.Collections.Generic;



public class DialogContainer: MonoBehaviour {

		public List<Dialog> dialogs;
}

[System.Serializable]
public class Dialog {

		public int levelNum;
		public List<Replic> replics;
}

[System.Serializable]
public class Replic {
		public string replicKey;
		public Dictors dictor;
		public Location location;
}
