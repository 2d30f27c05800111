/*
 * Edits the enemy packs of the wave chosen in WaveEditor, one spawn point at a time. Enable lists
 * one button for each enemy cell of FillGrid. Picking a point copies that point's packs from the
 * loaded level into the working packs list, and adding, deleting, popup changes and delay edits
 * all change only that list until Save assigns it back to the wave. It also lists saved pack sets,
 * appends a chosen set to packs, and stores the current packs under a unique name.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Помещается на PacksEditor объект
/// </summary>
public class PacksEditor : BaseWindow {
    public Transform pointItem;
    public Transform packItem;
    public Transform pointsGrid;
    public Transform packGrid;
    public GameObject prefab_savedPackItem;
    public UIGrid grid_savedPacks;
    public UIInput input_savedPackName;
    #region publc variables
    /// <summary>
    /// Holds the indexes 0..n-1 of the enemy cells; Save assigns this list itself to the wave's
    /// pointNumbers.
    /// </summary>
    List<int> pointNumbers = new List<int>();
    #endregion
    #region private variables
    /// <summary>
    /// Set after a delete so that FillPackGrid keeps an emptied packs list instead of reloading it
    /// from the level.
    /// </summary>
    private bool wasDeleted = false;

    private int curPoint;
    private List<Pack> packs;
    #endregion public or private

    #region standart methods

    /// <summary>
    /// Вызывается из WaveEditor
    /// </summary>
    public void Enable() {
        FillPointGrid();
        loadSavedPacks();
    }
    /// <summary>
    /// Заполнение номерами, где цифра, это номер spawnPoint
    /// </summary>
    private void FillPointGrid() {
        wasDeleted = false;
        pointsGrid.RemoveChildren();
        pointNumbers.Clear();

        for (int i = 0; i < FillGrid.runtime.cellsInf.enemyCells.Count; i++) {
            pointNumbers.Add(i);
            Transform parentObj = pointsGrid.AddChild(this.pointItem);
            parentObj.localPosition -= new Vector3(0, 0, 1);
            // Rows are named by a zero-based index and labelled from one, so row "2" shows "3";
            // btnPointClick parses the name.
            parentObj.name = i.ToString();
            parentObj.GetComponentInChildren<UILabel>().text = (i + 1).ToString();
            parentObj.GetComponentInChildren<UIDragPanelContents>().draggablePanel = pointsGrid.parent.GetComponent<UIDraggablePanel>();
        }
        pointsGrid.GetComponent<UIGrid>().Reposition();
        Init();
    }
    /// <summary>
    /// Заполнение номерами, где цифра - это номер пакета
    /// </summary>
    private void FillPackGrid() {
        // Если данные не заполнялись из функции FillPointGrid и при этом packs в null, то мы заполняем list
        // Если этого не сделать, то получим ошибку т.к. переменная будет == null
        if (packs == null || (!wasDeleted && packs.Count == 0)) {
            // Packs are reloaded when packs is null, or when it is empty and no delete came
            // before. btnPointClick leaves it empty to force this reload, while after the last
            // pack is deleted the list stays empty.
            packs = new List<Pack>();
            StaticLevelInfo levelInfo = Common.getLoadedLevelInfo();
            // Pads the wave's per-point list with empty Packs until curPoint is a valid index:
            // with two entries and curPoint 3, two entries are added.
            while (levelInfo.waves[WaveEditor.runtime.curWaveNumber].packs.Count < curPoint + 1) {
                levelInfo.waves[WaveEditor.runtime.curWaveNumber].packs.Add(new Packs());
            }
            // packs is a new list holding the point's entries, so adding or removing rows leaves
            // the level untouched until Save.
            packs.AddRange(levelInfo.waves[WaveEditor.runtime.curWaveNumber].packs[curPoint].packs.ToArray());
        }

        packGrid.RemoveChildren();
        int packIter = 0;
        foreach (var item in packs) {
            Transform pObj = packGrid.AddChild(this.packItem);
            // The row name is the index that OnSelectionChange, OnInputChanged and btnDeleteClick
            // use to find this pack in packs.
            pObj.name = packIter.ToString();
            pObj.GetComponent<PackItem>().packNumber_lbl.text = (packIter + 1).ToString();
            pObj.GetComponent<PackItem>().delay_lbl.text = item.delayPack.ToString();
            // Sends the delay input's events and the popup's events to this object, where
            // OnInputChanged and OnSelectionChange handle them.
            pObj.GetComponent<PackItem>().delay_lbl.transform.parent.GetComponent<UIInput>().eventReceiver = gameObject;
            pObj.GetComponent<PackItem>().enemyType_lst.selection = item.enemyType.ToString();
            pObj.GetComponent<PackItem>().enemyType_lst.eventReceiver = gameObject;
            
            pObj.localPosition -= new Vector3(0, 0, 10);
            UIDragPanelContents[] panels = pObj.GetComponentsInChildren<UIDragPanelContents>();
            foreach (UIDragPanelContents p in panels) {
                p.draggablePanel = packGrid.parent.GetComponent<UIDraggablePanel>();
            }
            packIter++;
        }
        packGrid.GetComponent<UIGrid>().Reposition();
        Init();
    }
    #endregion
    #region response functions

    /// <summary>
    /// Метод, вызываемый при изменении типа врагов в PopUpList
    /// </summary>
    /// <param name="item">Элемент, который выбрали в всплывающем окошке</param>
    private void OnSelectionChange(string item) {
        // The popup's parent name gives the pack index; its items are Enemies names, so Enum.Parse
        // receives a valid name.
        packs[int.Parse(UIPopupList.current.transform.parent.name)].enemyType = (Enemies)System.Enum.Parse(typeof(Enemies), item);
    }

    /// <summary>
    /// Нажатие на кнопку с точкой спавна, после такого нажатия
    /// заполняется список пакетов этой точки
    /// </summary>
    private void btnPointClick(BaseButton btn) {
        wasDeleted = false;
        curPoint = int.Parse(btn.transform.parent.name);
        // A fresh empty list makes FillPackGrid load this point's packs, which drops any unsaved
        // edits to the previous point.
        packs = new List<Pack>();
        FillPackGrid();
    }

    private void btnDeleteClick(BaseButton btn) {
        if (!Common.showConfirmDialog("Sure?O_o", "Yes", "No"))
            return;
        wasDeleted = true;
        // Removing a pack shifts the later packs down by one; the rebuilt grid renames the rows so
        // their indexes match again.
        packs.RemoveAt(int.Parse(btn.transform.parent.name));
        FillPackGrid();
    }

    private void btnAddClick(BaseButton btn) {
        if (packs == null)
            return;
        Pack pack = new Pack();
        pack.delayPack = 1.0f;
        pack.enemyType = Enemies.GoblinSword;
        packs.Add(pack);
        for (int i = 0; i < packs.Count; i++) {
            Debug.Log(packs[i].delayPack);
        }
        FillPackGrid();
    }

    private void OnInputChanged(UIInput input) {
        packs[int.Parse(input.transform.parent.name)].delayPack = float.Parse(input.text);
    }

    private void btnSaveClick(BaseButton btn) {
        if (packs == null)
            return;
        StaticLevelInfo levelInfo = Common.getLoadedLevelInfo();
        // The wave keeps these list instances rather than copies, so later edits to packs also
        // reach it until packs is replaced.
        levelInfo.waves[WaveEditor.runtime.curWaveNumber].pointNumbers = this.pointNumbers;
        // packs[curPoint] exists because FillPackGrid padded the list when the point was chosen.
        levelInfo.waves[WaveEditor.runtime.curWaveNumber].packs[curPoint].packs = packs;
    }

    private void btnBackClick(BaseButton btn) {
        this.wasDeleted = false;
        pointsGrid.RemoveChildren();
        packGrid.RemoveChildren();
        packs = new List<Pack>();
        EditorController.runtime.waveEditor.SetActive(true);
        EditorController.runtime.waveEditor.GetComponent<WaveEditor>().Enable();
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Saved Packs
    /// <summary>
    /// Добавление пакетов из пердоставленного списка в текущий список
    /// </summary>
    /// <param name="packsToAdd">пакеты из которых берем информацию</param>
    public void addPacks(Packs packsToAdd) {
        if (packs == null)
            return;
        foreach (var pack in packsToAdd.packs) {
            packs.Add(new Pack(pack));
            // The grid is rebuilt after each added pack, so a set of n packs rebuilds it n times.
            FillPackGrid();
        }
    }

    /// <summary>
    /// Добавление текущих пакетов из packs в сохранения
    /// </summary>
    public void addCurrentPacksToSaved(){
        if (packs == null)
            return;
        Packs packsToSave = new Packs();
        foreach (var pack in packs) {
            packsToSave.packs.Add(new Pack(pack));
        }
        var newSavedPackName = input_savedPackName.text;
        var nameIter = 0;
        // Uses the same naming rule as saved checkpoints: a clash adds " (01)", " (02)" and so on
        // after the typed name.
        while (SavedPacks.getSavedPacks().savedPacks.Any(a => a.name == newSavedPackName)){
            nameIter++;
            newSavedPackName = string.Format("{0} ({1})", input_savedPackName.text, nameIter.ToString("D2"));
        }
        SavedPackInfo newSavedPack = new SavedPackInfo(packsToSave, newSavedPackName);
        // The list belongs to a component on the prefab that Resources loads from SavedPacksPath.
        SavedPacks.getSavedPacks().savedPacks.Add(newSavedPack);
        SavedPacks.save();
        loadSavedPacks();
    }

    /// <summary>
    /// загружает сохраненные пакеты в Грид
    /// </summary>
    public void loadSavedPacks() {
        grid_savedPacks.transform.RemoveChildren();

        foreach (SavedPackInfo item in SavedPacks.getSavedPacks().savedPacks) {
            GameObject spItem = Instantiate(prefab_savedPackItem) as GameObject;
            SavedPackItem script_spItem = spItem.GetComponent<SavedPackItem>();
            script_spItem.info = item;
            script_spItem.packsEditor = this;
            spItem.transform.parent = grid_savedPacks.transform;
            spItem.transform.localPosition = Vector3.zero;
            spItem.transform.localScale = Vector3.one;
        }
        grid_savedPacks.Reposition();
        grid_savedPacks.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }
    #endregion
}
