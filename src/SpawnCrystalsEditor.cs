/*
 * Shows the loaded level's spawn crystals as editable rows and writes the edited text back on
 * Save. Each row is named by its index into crystals, which Save uses to match the row to its
 * entry. The static runtime is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnCrystalsEditor : BaseWindow {
    #region public variables
    public static SpawnCrystalsEditor runtime;

    public Transform cryItem;
    public Transform grid;

    public List<SpawnCrystalInfo> crystals;
    #endregion

    #region standart methods
    void Awake() {
        runtime = this;
    }

    public void Enable() {
        this.FillGrid();
        Init();
    }

    private void FillGrid() {
        // crystals is the level's own list, so Save changes the loaded level info directly.
        crystals = Common.getLoadedLevelInfo().spawnCrystals;
        grid.RemoveChildren();
        int crystalIter = 0;
        foreach (SpawnCrystalInfo item in crystals) {
            Transform tr = grid.AddChild(cryItem);
            // The label shows a one-based number, while the row name set below stays zero-based.
            tr.GetComponent<SpawnCrystalItem>().lbl_cryNum.text = (crystalIter + 1).ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_startWave.text = item.startWave.ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_startDelay.text = item.startDelay.ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_minDelay.text = item.minDelay.ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_mobsCount.text = item.mobCountToSpeedUp.ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_speedUp.text = item.speedUp.ToString();
            tr.GetComponent<SpawnCrystalItem>().lbl_startTime.text = item.startWorkTime.ToString();
            tr.GetComponent<SpawnCrystalItem>().lst_direction.selection = item.direction.ToString();
            tr.GetComponent<SpawnCrystalItem>().lst_enemyType.selection = item.enemy.ToString();

            UIDragPanelContents[] panels = tr.GetComponentsInChildren<UIDragPanelContents>();
            foreach (UIDragPanelContents p in panels) {
                p.draggablePanel = grid.parent.GetComponent<UIDraggablePanel>();
            }
            tr.name = crystalIter.ToString();
            crystalIter++;
        }
        grid.GetComponent<UIGrid>().Reposition();
    }
    #endregion

    #region response functions
    private void btnSaveClick(BaseButton btn) {
        // Rows are matched to entries by name, not by order; every field is parsed again, and text
        // that isn't a number throws partway through.
        foreach (Transform tr in grid) {
            crystals[int.Parse(tr.name)].startWave = int.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_startWave.text);
            crystals[int.Parse(tr.name)].startDelay = float.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_startDelay.text);
            crystals[int.Parse(tr.name)].minDelay = float.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_minDelay.text);
            crystals[int.Parse(tr.name)].mobCountToSpeedUp = int.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_mobsCount.text);
            crystals[int.Parse(tr.name)].speedUp = float.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_speedUp.text);
            crystals[int.Parse(tr.name)].startWorkTime = float.Parse(tr.GetComponent<SpawnCrystalItem>().lbl_startTime.text);
            // Popup selections are Enum names added in SpawnCrystalItem's Awake, so Enum.Parse
            // maps them back.
            crystals[int.Parse(tr.name)].enemy = (Enemies)System.Enum.Parse(typeof(Enemies), tr.GetComponent<SpawnCrystalItem>().lst_enemyType.selection);
            crystals[int.Parse(tr.name)].direction = (SpawnDirection)System.Enum.Parse(typeof(SpawnDirection), tr.GetComponent<SpawnCrystalItem>().lst_direction.selection);
        }
    }

    private void btnBackClick(BaseButton btn) {
        // Back discards the rows; edits that were not saved live only in the labels and are lost.
        grid.RemoveChildren();
        EditorController.runtime.mainEditor.SetActive(true); 
        this.gameObject.SetActive(false);
    }
    #endregion

    void OnDestroy() {
        runtime = null;
    }
}
