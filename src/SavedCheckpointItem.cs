/*
 * List row for one saved checkpoint: Start shows its name, and apply hands it to
 * CheckpointsKeeper.applyCheckpoint once the confirmation dialog returns Yes.
 */
using UnityEngine;

public class SavedCheckpointItem : MonoBehaviour {
    public UILabel lbl_name;
    public Checkpoint info;
    [HideInInspector]
    public MainEditor checkpointsEditor;

    private void Start() {
        lbl_name.text = info.name;
    }

    private void btnApplyClick() {
        if (Common.showConfirmDialog("Sure?O_o", "Yes", "No")) {
            CheckpointsKeeper.applyCheckpoint(info);
        }
    }

    private void btnRemoveClick() {

    }
}
