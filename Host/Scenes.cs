using UnityEngine;

/// <summary>
/// The scenes in the build: the main menu first, then every scene by name. A level scene (one LevelManager names)
/// gets the objects every level holds; any other scene loads empty.
/// </summary>
public static class Scenes
{
	/// <summary>Names the build's scenes and builds each scene's objects as it loads.</summary>
	public static void Register()
	{
		Engine.buildScenes.Clear();
		Engine.buildScenes.Add(MainMenuScene.Name);
		Engine.sceneBuilder = Build;
	}

	static void Build(string sceneName)
	{
		if (sceneName == MainMenuScene.Name)
			MainMenuScene.Build();
		else if (LevelManager.FindLevelClassFromSceneName(sceneName) != null)
			LevelScene.Build();
	}
}
