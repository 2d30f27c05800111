/*
 * Shows a pause label whose alpha pulses up and down while active.
 */
using UnityEngine;

public class PauseViewer : MonoBehaviour {

	public UILabel pauseLabel;
	public float viewTime = 2.0f;

	bool isActivate = false;
	int K = 0;
	void Start () {
		gameObject.SetActive(false);
	}

	public void Activate() {
		isActivate = true;
		gameObject.SetActive(true);
		pauseLabel.color = new Color (pauseLabel.color.r, pauseLabel.color.g, pauseLabel.color.b, 1.0f);
		// Starts fading down from full alpha.
		K = -1;
	}

	public void Deactivate() {
		isActivate = false;
		gameObject.SetActive(false);
	}

	void Update () {
		if (!isActivate) {
			return;
		}
		// Uses fixedDeltaTime, so the pulse keeps moving while timeScale is zero; K reverses the
		// direction below 0.1 and above 0.9.
		float v = Time.fixedDeltaTime / viewTime * 0.8f;
		pauseLabel.color = new Color(pauseLabel.color.r, pauseLabel.color.g, pauseLabel.color.b, 
			pauseLabel.color.a + K * v);
		if (pauseLabel.color.a < 0.1f) {
			K = 1;
		}
		if (pauseLabel.color.a > 0.9f) {
			K = -1;
		}
	}
}
