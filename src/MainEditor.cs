/*
 * Main editor menu. Each editor button sets TempLevelController's isHideEditor flag, activates
 * that editor, calls its Enable and hides this window, while Back reverses these steps and resumes
 * time. It also lists the saved checkpoints for the loaded level and mode, rebuilding the list
 * whenever the window is enabled or a checkpoint is added.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Скрипт вешается на MainEditor объект
/// </summary>
public class MainEditor : BaseWindow {
    public GameObject prefab_savedCheckpoint;
    public UIGrid grid_savedCheckpoints;
    public UIInput input_savedCheckpointName;

    private void btnWaveEditorClick(BaseButton btn) {
        TempLevelController.runtime.isHideEditor = true;
        EditorController.runtime.waveEditor.SetActive(true);
        // Enable is called after SetActive(true), so the editor's object is already active while
        // it fills its grid.
        EditorController.runtime.waveEditor.GetComponent<WaveEditor>().Enable();
        this.gameObject.SetActive(false);
    }

    private void btnHeroesEditorClick(BaseButton btn) {
        TempLevelController.runtime.isHideEditor = true;
        EditorController.runtime.heroesEditor.SetActive(true);
        EditorController.runtime.heroesEditor.GetComponent<HeroesEditor>().Enable();
        this.gameObject.SetActive(false);
    }

    private void btnSpawnCrystalsEditorClick(BaseButton btn) {
        TempLevelController.runtime.isHideEditor = true;
        EditorController.runtime.spawnCrystalsEditor.SetActive(true);
        EditorController.runtime.spawnCrystalsEditor.GetComponent<SpawnCrystalsEditor>().Enable();
        this.gameObject.SetActive(false);
    }

    private void btnBackClick(BaseButton btn) {
        this.gameObject.SetActive(false);
        EditorController.runtime.openEditor.SetActive(true);
        TempLevelController.runtime.isHideEditor = false;
        // Sets the global time scale back to 1 when leaving the editor.
        Time.timeScale = 1.0f;
        FillGrid.runtime.HideSpawnPoints();
    }

    #region Saved Checkpoints
    void OnEnable() {
        loadSavedCheckpoints();
    }

    public void loadSavedCheckpoints() {
        CheckpointsKeeper.load();
        grid_savedCheckpoints.transform.RemoveChildren();

        // Only checkpoints whose level number and mode match the loaded level are listed; each row
        // gets its Checkpoint and a reference back to this editor.
        foreach (var item in CheckpointsKeeper.checkpoints.checkpoints.Where(a => a.level == Common.getLoadedLevelInfo().levelNum && a.mode == Common.getLoadedLevelInfo().mode)) {
            var spItem = Instantiate(prefab_savedCheckpoint) as GameObject;
            SavedCheckpointItem script_spItem = spItem.GetComponent<SavedCheckpointItem>();
            script_spItem.info = item;
            script_spItem.checkpointsEditor = this;
            spItem.transform.parent = grid_savedCheckpoints.transform;
            spItem.transform.localPosition = Vector3.zero;
            spItem.transform.localScale = Vector3.one;
        }
        grid_savedCheckpoints.Reposition();
        grid_savedCheckpoints.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    public void addCurrentCheckpointToSaved() {
        // Nothing is saved when SpawnController has no current checkpoint.
        if (SpawnController.runtime.curCheckpoint == null) return;
        Checkpoint curCheckpoint = SpawnController.runtime.curCheckpoint;
        if (curCheckpoint == null) return;
        var newSavedCheckpointName = input_savedCheckpointName.text;
        var nameIter = 0;
        // On a name clash a two-digit counter is added to the typed name, not to the last attempt:
        // if "Boss" and "Boss (01)" exist, the result is "Boss (02)". Names are checked against
        // all saved checkpoints, not only those of this level.
        while (CheckpointsKeeper.checkpoints.checkpoints.Any(a => a.name == newSavedCheckpointName)) {
            nameIter++;
            newSavedCheckpointName = string.Format("{0} ({1})", input_savedCheckpointName.text, nameIter.ToString("D2"));
        }
        Checkpoint checkpointToSave = new Checkpoint(curCheckpoint);
        checkpointToSave.name = newSavedCheckpointName;
        CheckpointsKeeper.checkpoints.checkpoints.Add(checkpointToSave);
        // The checkpoint is stored in CheckpointsKeeper first, and then the grid is rebuilt
        // through load so it shows the new entry.
        CheckpointsKeeper.save();
        loadSavedCheckpoints();
    }
    #endregion
}
