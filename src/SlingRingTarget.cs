using System.Collections.Generic;

/// <summary>
/// A ring the Tavian form's sling aims at. Enabled ones are listed for the player's targeting.
/// </summary>
public class SlingRingTarget : WEntity
{
	public static List<WEntity> slingRings = new List<WEntity>();

	void OnEnable()
	{
		slingRings.Add(this);
	}

	void OnDisable()
	{
		slingRings.Remove(this);
	}
}
