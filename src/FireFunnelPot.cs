using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fire pot the Bitt form lights: activating it lifts the player into a hover. Enabled ones are listed for the
/// player's targeting.
/// </summary>
public class FireFunnelPot : WEntity
{
	public static List<WEntity> firePots = new List<WEntity>();

	[Tooltip("Seconds the player hovers")]
	public float hoverTime = 3f;
	[Tooltip("The player's steering speed while hovering")]
	public float hoverSpeed = 4f;

	void OnEnable()
	{
		firePots.Add(this);
	}

	void OnDisable()
	{
		firePots.Remove(this);
	}

	public void Activate()
	{
		Player.instance.StartHover(hoverTime, hoverSpeed);
	}
}
