using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it holds no fields or logic.
/// </summary>
public class TempHeroGUIDemage : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
