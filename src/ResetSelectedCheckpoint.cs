/*
 * On start, clears the keeper's selected checkpoint, then removes this component.
 */
using UnityEngine;

public class ResetSelectedCheckpoint : MonoBehaviour {

    void Start()
    {
        Common.getLevelsInfoKeeper(false).selectedCheckpoint = null;
        Destroy(this);
    }
}
