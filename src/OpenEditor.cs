/*
 * Button handler that replaces this window with the level editor, freezes time with a timeScale of
 * zero, and shows spawn points.
 */
using UnityEngine;

public class OpenEditor : BaseWindow
{
    void btnOpenEditorClick(BaseButton btn)
    {
        EditorController.runtime.mainEditor.SetActive(true);
        this.gameObject.SetActive(false);
        TempLevelController.runtime.isHideEditor = true;
        Time.timeScale = 0;
        FillGrid.runtime.ShowSpawnPoints();
    }
}
