using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The splash scene holds the next scene's load for its wait time.</summary>
public class BootTests : GameTest
{
	[Fact]
	public void SplashResetsTimeAndSwitchesAfterItsWait()
	{
		Engine.buildScenes.AddRange(new[] { "splash", "menu" });
		// ResetTimescale is expected to put the half-speed time scale back to 1.
		Time.timeScale = 0.5f;
		Engine.Build(() =>
		{
			Make<ResetTimescale>("TimeReset");
			AsyncSceneLoader loader = Make<AsyncSceneLoader>("Loader");
			loader.sceneIndex = 1;
		});

		// The switch must land between 3.9 s and 4.1 s. "Untitled" is the scene before it.
		Engine.RunFor(3.9f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Untitled", SceneManager.GetActiveScene().name);
		Engine.RunFor(0.2f);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void KeyPressSkipsOnlyInTheLastSkipTime()
	{
		Engine.buildScenes.AddRange(new[] { "splash", "menu" });
		AsyncSceneLoader loader = Make<AsyncSceneLoader>("Loader");
		loader.sceneIndex = 1;
		loader.canBeSkippedWithAnyPress = true;

		// A press at 0.5 s is ignored. A press at 1.2 s skips, so only the last part of the wait
		// can be skipped.
		Engine.RunFor(0.5f);
		Engine.PressKey(KeyCode.P);
		Engine.RunFor(0.2f);
		Assert.Equal("Untitled", SceneManager.GetActiveScene().name);
		Engine.RunFor(0.5f);
		Engine.PressKey(KeyCode.P);
		Engine.Run(2);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}
}
