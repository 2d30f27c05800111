/*
 * Lists the loaded level's waves with their delays and lets the user add, delete and re-time them,
 * or open PacksEditor for one wave. Each row is named by its index into waves, and every button
 * handler parses that name to find its wave.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Скрипт монтируется на WaveEditor объект
/// </summary>
public class WaveEditor : BaseWindow {
	#region publc variables
	public static WaveEditor runtime;
	#endregion

	#region marked [SerializeField]
	/// <summary>
	/// Номер текущей волны, по которому можно получить список пакетов волны 
	/// </summary>
	public int curWaveNumber;
    #endregion
    #region private variables

    private List<Wave> waves;
	#endregion

	#region standart methods
    public Transform waveItem;
    public Transform grid;

    void Awake() {
		runtime = this;
	}
	
	#region public methods
	/// <summary>
	/// Вызывается из MainEditor-а
	/// </summary>
	public void Enable() {
		this.FillGrid();
        Init();
	}

	private void FillGrid() {
		// waves is the level's own list, so add, delete and Save change the loaded level directly.
		waves = Common.getLoadedLevelInfo().waves;
		grid.RemoveChildren();
		int waveIter = 0;
        foreach (Wave item in waves) {
            Transform tr = grid.AddChild(waveItem);
            tr.GetComponent<WaveItem>().waveNum_lbl.text = (waveIter + 1).ToString();
            tr.GetComponent<WaveItem>().delay_lbl.text = item.delayWave.ToString();
            UIDragPanelContents[] panels = tr.GetComponentsInChildren<UIDragPanelContents>();
            foreach (UIDragPanelContents p in panels) {
                p.draggablePanel = grid.parent.GetComponent<UIDraggablePanel>();
            }
			tr.name = waveIter.ToString();
			waveIter++;
        }
        grid.GetComponent<UIGrid>().Reposition();
	}
	#endregion
	
	#region response functions
	private void btnBackClick(BaseButton btn) {
		grid.RemoveChildren();
		EditorController.runtime.mainEditor.SetActive(true);
		this.gameObject.SetActive(false);
	}

	private void btnSaveClick(BaseButton btn) {
		foreach (Transform tr in grid) {
			// Delays are parsed from the row labels. Deleting or adding a wave without saving
			// first drops typed delay changes, because Enable rebuilds the rows from waves.
			waves[int.Parse(tr.name)].delayWave = float.Parse(tr.GetComponent<WaveItem>().delay_lbl.text);
		}
	}

	private void btnDeleteClick(BaseButton btn) {
		if (!Common.showConfirmDialog("Sure?O_o", "Yes", "No"))
			return;
		waves.RemoveAt(int.Parse(btn.transform.parent.name));
		Enable();
    }

	private void btnAddClick(BaseButton btn) {
		Wave newWave = new Wave();
		newWave.delayWave = 1.0f;
		// A new wave starts with a delay of 1.0 and is added at the end.
		waves.Add(newWave);
		Enable();
    }

    /// <summary>
    /// Нажатие на кнопку "Изменить" из волны 
    /// </summary>
    /// <param name="btn"></param>
    private void btnEditClick(BaseButton btn) {
		// curWaveNumber is set before PacksEditor opens so that it refers to the chosen wave.
		curWaveNumber = int.Parse(btn.transform.parent.name);
		this.gameObject.SetActive(false);
		EditorController.runtime.packEditor.SetActive(true);
        EditorController.runtime.packEditor.GetComponent<PacksEditor>().Enable();
        grid.RemoveChildren();
	}
	#endregion
	#endregion
}
