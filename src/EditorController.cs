/*
 * Holds a static runtime reference to the editor hub and its window objects, which the other
 * editors use to switch windows. On Start it hides its grandparent object and shows only
 * openEditor, so the editor begins closed.
 */
using UnityEngine;

/// <summary>
/// Скрипт вешается на EditorController объект
/// </summary>
public class EditorController : MonoBehaviour {
	#region public variables
	public static EditorController runtime;
    public GameObject mainEditor;
	public GameObject openEditor;
	public GameObject waveEditor;
	public GameObject packEditor;
    public GameObject heroesEditor;
	public GameObject spawnCrystalsEditor;
	#endregion

	#region standart methods
    void Awake() {
		runtime = this;
	}

	void OnDestroy() {
		runtime = null;
	}
	/// <summary>
	/// Если редакторы активны, то возвращается true. Иначе false
	/// </summary>
	/// <returns></returns>
	public bool isEditorActivate(){
		// Returns true whenever openEditor is hidden, whatever state the other windows are in.
		return !openEditor.activeSelf;
	}

	void Start () {
        transform.parent.parent.gameObject.SetActive(false);
		openEditor.SetActive(true);
        mainEditor.SetActive(false);
		waveEditor.SetActive(false);
		packEditor.SetActive(false);
        heroesEditor.SetActive(false);
		spawnCrystalsEditor.SetActive(false);
	}
	#endregion
}
