using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fire pot the Bitt form lights: activating it blasts the player up off the ground into a hover. Enabled ones are
/// listed for the player's targeting.
/// </summary>
public class FireFunnelPot : WEntity
{
	public static List<WEntity> firePots = new List<WEntity>();

	[Tooltip("Seconds the player hovers")]
	public float hoverTime = 3f;
	[Tooltip("The player's steering speed while hovering")]
	public float hoverSpeed = 4f;
	[Tooltip("How high the blast lifts the player")]
	public float liftHeight = 2f;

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
		StartCoroutine(Blast());
	}

	/// <summary>Lifts the player, and once it has left the ground (a frame later) starts the hover.</summary>
	IEnumerator Blast()
	{
		Player.instance.Teleport(Player.instance.pos + Vector3.up * liftHeight);
		yield return null;
		Player.instance.StartHover(hoverTime, hoverSpeed);
	}
}
