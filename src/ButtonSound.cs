using UnityEngine;

public class ButtonSound : MonoBehaviour {
	public string SoundName;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Plays on press-down only, not on release.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if(isPressed)
		SoundConstructor.runtime.SoundPlay(SoundName,false);
	}
}
