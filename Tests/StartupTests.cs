using UnityEngine;
using Xunit;

/// <summary>The input bootstrap run at start-up, before any scene.</summary>
public class StartupTests : GameTest
{
	[Fact]
	public void StartupMakesTheRewiredInputManager()
	{
		Engine.RunStartupMethods(typeof(RewiredInstantiator).Assembly);

		GameObject manager = GameObject.Find("Rewired Input Manager(Clone)");
		Assert.NotNull(manager);
		Assert.NotNull(manager.GetComponent<Rewired.InputManager>());
	}
}
