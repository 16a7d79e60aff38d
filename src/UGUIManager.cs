using UnityEngine;

/// <summary>
/// The game's HUD canvas, reached through WardenBehaviour.uGUI.
/// </summary>
public class UGUIManager : MonoBehaviour
{
	public static UGUIManager instance;

	/// <summary>Whether the HUD is hidden (the reticle is not shown then).</summary>
	public static bool guiHidden;

	void Awake()
	{
		instance = this;
	}
}
