using UnityEngine;

/// <summary>
/// Has no behaviour; it only serves as a component on an object.
/// </summary>
public class PauseAnimator : MonoBehaviour
{
	public PauseAnimator()
	{
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
