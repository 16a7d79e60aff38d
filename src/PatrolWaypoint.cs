/*
 * Holds the settings of one patrol stop: a wait-time range, whether movers hold until an
 * EnemyProceedTrap advances them, and traps fired on arrival and on departure.
 */
using UnityEngine;

/// <summary>
/// A single waypoint on any given patrol route for enemies and denizens
/// </summary>
public class PatrolWaypoint : SuperBehaviour {
	/// <summary>
	/// Bounds of the pause at this stop, kept as plain values.
	/// </summary>
	public float minWaitTime;
	public float maxWaitTime;

	[Tooltip("Once reached, enemies will need to be told by an EnemyProceedTrap that they can move to the next waypoint. ALSO forces target to face towards the Z axis of the waypoint, useful for making things face a direction")]
	public bool waitForProceed;

	[Tooltip("This trap will activate every time an Enemy or Denizen reaches this waypoint. Good example is opening a door. Use sparringly.")]
	public Trap activateWhenReached;

	[Tooltip("This trap will activate every time an Enemy or Denizen leaves this waypoint. For example closing a window after looking out of it. Use sparringly.")]
	public Trap activateWhenLeaving;
}
