using UnityEngine;

/// <summary>
/// The menu over a gate cell; GameWindow shows its buttons by the gate's state.
/// </summary>
public class GatesMenu : MonoBehaviour
{
	public UILabel closePrice;
	public GameObject lockBtn;
	public GameObject openBtn;
	public GameObject repairBtn;
	public UILabel repairPrice;
}
