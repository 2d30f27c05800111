/*
 * Shows a health value by sliding the texture offset of one material toward targetOffset. The bar
 * is hidden while the offset equals (0.5, 0) and shown otherwise. Each frame x moves by its
 * remaining distance times frame time; for example, from 1 toward 0 at 0.02 s it goes to 0.98.
 * Start lifts the bar 0.2 in local space and puts it on the GUI layer.
 */
using UnityEngine;

public class HealthBar : BaseObject {

    public Vector2 targetOffset;
    public int materialIndex = 1;

	void Awake () {
        renderer.enabled = false;
        renderer.materials[materialIndex].mainTextureOffset = targetOffset;

	}

    void Start() {
        transform.localPosition += new Vector3(0, 0.2f, 0);
        gameObject.layer = LayerMask.NameToLayer("GUI");
    }
	
	void Update () {
        Vector2 curOffset = renderer.materials[materialIndex].mainTextureOffset;
        if (curOffset == new Vector2(0.5f, 0) && renderer.enabled) {
            renderer.enabled = false;
        } else if (curOffset != new Vector2(0.5f, 0) && !renderer.enabled) {
            renderer.enabled = true;
        }
        if (!Mathf.Approximately(curOffset.x, targetOffset.x)) {
            curOffset.x -= (curOffset.x - targetOffset.x) * Time.deltaTime;
        }

        // The eased offset is written each frame, so the bar slides toward targetOffset.
        renderer.materials[materialIndex].mainTextureOffset = curOffset;
    }
}
