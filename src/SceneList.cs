using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build's scene list: each scene the game loads, in build order, and the root prefabs
/// (Resources paths) it is made of. Every level of the LevelInfo prefab has a scene named by its
/// number, made of the level board, which adds the "Game" scene.
/// </summary>
public static class SceneList
{
	public static void Register()
	{
		Host.Scenes.Clear();
		Add("Splash", "Scenes/Splash", "Prefabs/Controllers/!SoundController");
		Add("Preloader", "Scenes/RuntimeGDK", "Scenes/ItemsKeeper", "Scenes/SoundConstructor", "Scenes/AnimatedPreloader", "Scenes/Preloader");
		Add("LevelSelect", "Scenes/LevelSelect");
		Add("HeroShop", "Scenes/HeroShop");
		Add("MoreGames", "Scenes/MoreGames");
		Add("Game", "Scenes/Game");
		foreach (int num in Common.getLevelsInfoKeeper().levels.Select(a => a.levelNum).Distinct().OrderBy(a => a))
			Add(num.ToString(), "Scenes/Level");
	}

	static void Add(string scene, params string[] roots)
	{
		Host.Scenes.Add(new KeyValuePair<string, string[]>(scene, roots));
	}
}
