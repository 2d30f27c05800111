using UnityEngine;

/// <summary>
/// Holds only slider references for other scripts.
/// </summary>
public class VictoryProgressController : MonoBehaviour {
	public UISlider[] progresses;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
