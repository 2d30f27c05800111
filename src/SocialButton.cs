using UnityEngine;

/// <summary>
/// Swaps the pressed and released visuals; PressUp and PressDown are called by name through message
/// events.
/// </summary>
public class SocialButton : MonoBehaviour {

	public GameObject pressUp;
	public GameObject pressDown;
	public SocialButtonType SocialButtonType;
	
	void PressUp () {
		Debug.Log("PressUp");
		pressUp.SetActive(true);
		pressDown.SetActive(false);
	}

	void PressDown () {
		Debug.Log("PressDown");
		pressUp.SetActive(false);
		pressDown.SetActive(true);
	}

	// Use this for initialization
	void Start () {
		pressUp.SetActive(true);
		pressDown.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
