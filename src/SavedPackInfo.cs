/*
 * Serializable named pack set; constructing it with packs stores a new Packs built from them, with
 * the name defaulting to "#undef".
 */
using UnityEngine;

[System.Serializable]
public class SavedPackInfo {
	public string name;
	public Packs packs;

	public SavedPackInfo(Packs packs, string name = "#undef") {
        this.packs = new Packs(packs);
        this.name = name;
	}

    public SavedPackInfo() {
        this.name = "#undef";
        this.packs = new Packs();
    }
}
