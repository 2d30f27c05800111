/*
 * Spawns the MinusLiveEffect prefab under the game window with a label such as "-3", placed on the
 * GUI where the given world position appears on the main camera.
 */
using UnityEngine;

public class MinusLiveEffectController : AddGoldEffectController 
{
	protected static string prefabName = "Prefabs/Effects/MinusLiveEffect";
	
	public static void CreateEffectForGameObject(Vector3 position, int price)
	{
		GameObject go = CreateEffect(price);
		
		var p = Camera.main.WorldToViewportPoint(position);
		// Viewport coordinates link the two cameras, and z is set to zero so the effect sits on
		// the GUI plane.
		p = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(p);
		p.z = 0;
		go.transform.position = p;	
	}
	
	protected static GameObject CreateEffect(int price)
	{
		GameObject go = Instantiate(Resources.Load(prefabName)) as GameObject;
		
		go.transform.parent = GameWindow.runtime.gameObject.transform;
		go.transform.localScale = new Vector3(1, 1, 1);
		
		go.GetComponent<AddGoldEffectController>().Price.text = string.Format("-{0}", price);
		
		return go;
	}
}
