using UnityEngine;

public class LoadGameAdditive : MonoBehaviour {

	public LoadGameAdditive()
	{
	}
	/// <summary>
	/// Unity method, called on the first frame update (Awake stage).
	/// Loads Game scene for MainMenu.
	/// </summary>
	void Awake() {
		// Additive loading keeps the current scene's objects alongside Game.
		Application.LoadLevelAdditive("Game");
	}
}
