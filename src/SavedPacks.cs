using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saved sets are held by the SavedPacks component of a prefab loaded from Resources.
/// </summary>
public class SavedPacks : MonoBehaviour {
	/// <summary>
	/// Путь, где хранятся сохраненные пакеты
	/// </summary>
    public static string SavedPacksPath = "Prefabs/Interface/EditorStuff/SavedPacks";
    /// <summary>
    /// Сами сохраненные пакеты
    /// </summary>
	public List<SavedPackInfo> savedPacks;

    /// <summary>
    /// Ищет префаб с сохраненными пакетами и возвращает указатель на этот скрипт
    /// </summary>
    /// <returns>указатель на скрипт с сохр.пакетами</returns>
	public static SavedPacks getSavedPacks() {
        // Resources.Load returns null if nothing exists at SavedPacksPath, and GetComponent then
        // throws.
        GameObject spGO = Resources.Load(SavedPacksPath) as GameObject;
        SavedPacks sp = spGO.GetComponent<SavedPacks>();
		return sp;
	}

	public static void save() {
	}
}
