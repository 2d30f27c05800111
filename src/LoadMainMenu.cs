using UnityEngine;

public class LoadMainMenu : MonoBehaviour {

	public static bool wasLoaded = false;	//флаг для фикса бага с линками в селекте камер (MenuController)

	public LoadMainMenu()
	{
	}
	/// <summary>
	/// Unity method, called on the second frame update (Start stage).
	/// Sets clear flags for MainMenu camera (depth only).
	/// </summary>
	void Start () {
		// Depth-only clearing draws this camera over the cameras already rendered rather than
		// clearing them.
		transform.GetComponentInChildren<Camera>().clearFlags = CameraClearFlags.Depth;		//Устанавливается при инициализации MainMenu, так как в PreloadScene установлен флаг Skybox, вызывающий перемигивания объектов.
	}
}
