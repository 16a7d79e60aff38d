/*
 * Instantiates the prefab named "Rewired Input Manager" from Resources once, automatically, when
 * the game starts.
 */
using UnityEngine;

public class RewiredInstantiator {
	[RuntimeInitializeOnLoadMethod]
	private static void CreateInputManager() {
		GameObject.Instantiate(Resources.Load("Rewired Input Manager"));
	}
}
