using UnityEngine;
using System.Collections;

public class SplashScreenContorller : MonoBehaviour {

	public float Timer = 2.0f;
	public string LevelLoad = "Preloader";

	public SplashScreenContorller()
	{
	}
	// Use this for initialization
	void Start () {
		StartCoroutine("DisplayLogo");
		// The time scale is restored to 1 in case an earlier scene left the game paused.
		Time.timeScale = 1.0f;	//Fix for menu levels
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator DisplayLogo() {
		// The logo stays for Timer seconds before LevelLoad is loaded.
		yield return new WaitForSeconds(Timer);
		Application.LoadLevel(LevelLoad);
	}
}
