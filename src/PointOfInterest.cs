using UnityEngine;

/// <summary>
/// Something the player's head turns to look at while it is enabled; the highest priority within reach wins.
/// </summary>
public class PointOfInterest : SuperBehaviour
{
	[Tooltip("How far away the player can be and still look at this")]
	public float maxDist = 10f;
	[Tooltip("Higher priorities win; a conversation partner adds 100, a locked target 10")]
	public int priority;

	void OnEnable()
	{
		Player.lookTargets.Add(this);
	}

	void OnDisable()
	{
		Player.lookTargets.Remove(this);
	}
}
