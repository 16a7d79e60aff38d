using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine stand-in afresh, with its data folder in a new temporary folder, and fails
/// when the game's code threw inside an engine call.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.dataPath = dataPath;
		Engine.logToConsole = false;
		Engine.buildScenes.Clear();
		Engine.sceneBuilder = null;
		Engine.Reset();
		Rewired.HostInput.Reset();
		Player.ResetStats();
		Player.loadSave = false;
		CamRig.gamePaused = false;
	}

	public void Dispose()
	{
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Loads a scene as the program does (the host's scene list builds what it holds) and runs its first frame.
	/// </summary>
	protected static void LoadScene(string name)
	{
		Scenes.Register();
		SceneManager.LoadScene(name);
		Engine.Run(1);
	}

	/// <summary>Loads a level as the program does and waits out the player's entry, so the player stands.</summary>
	protected static Player EnterLevel(string scene = "01-0-IntroSequence")
	{
		LoadScene(scene);
		Engine.RunFor(3f);
		return Player.instance;
	}

	/// <summary>A new object holding the component, as a scene holds it, under a parent if given.</summary>
	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}
}
