/*
 * Spawns a "+price" label effect from a Resources prefab under the game window. The label is
 * placed either at a point already in interface space or at a world point carried over to the GUI
 * camera.
 */
using UnityEngine;

public class AddGoldEffectController : MonoBehaviour {
	public UILabel Price;
	
	protected static string prefabName = "Prefabs/Effects/AddGoldEffect";
	
	public static void CreateEffectForMenu(Vector3 position, int price)
	{
		GameObject effect = CreateEffect(price);
		effect.transform.position = position;
	}
	
	public static void CreateEffectForGameObject(Vector3 position, int price)
	{
		GameObject effect = CreateEffect(price);
		// The world point becomes a main-camera viewport point and is then mapped back out through
		// the GUI camera, so the label sits over the object on screen. z is zeroed to keep it on
		// the interface plane.
		Vector3 pos = Camera.main.WorldToViewportPoint(position);
		pos = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(pos);
		pos.z = 0;
		effect.transform.position = pos;
	}
	
	protected static GameObject CreateEffect(int price)
	{
		GameObject effect = Instantiate(Resources.Load(prefabName)) as GameObject;
		effect.transform.parent = GameWindow.runtime.gameObject.transform;
		// Parenting keeps the prefab's world scale, so the local scale is set back to one
		// afterwards.
		effect.transform.localScale = new Vector3(1, 1, 1);
		effect.GetComponent<AddGoldEffectController>().Price.text = string.Format("+{0}", price);
		return effect;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void DestroyObjectEvent()
	{
	}
}
