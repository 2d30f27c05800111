/*
 * List row for one saved pack set: Start shows its name, and apply appends its packs to the
 * PacksEditor's current list.
 */
using UnityEngine;

public class SavedPackItem : MonoBehaviour {
    public UILabel lbl_name;
    public SavedPackInfo info;
    [HideInInspector]
    public PacksEditor packsEditor;

    private void Start() {
        lbl_name.text = info.name;
    }

    private void btnApplyClick() {
        packsEditor.addPacks(info.packs);
    }

    private void btnRemoveClick() {

    }
}
