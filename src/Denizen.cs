using UnityEngine;

/// <summary>
/// A friendly walker: it walks its waypoint set one waypoint at a time (AdvanceWaypoint), and stops to face the
/// player when a conversation with it starts (TalkInit).
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class Denizen : MonoBehaviour
{
	public WaypointSet waypointSet;

	int waypointIndex;

	/// <summary>Walks on to the next waypoint of its set, round to the first after the last.</summary>
	public void AdvanceWaypoint()
	{
		if (!waypointSet)
			return;
		PatrolWaypoint[] waypoints = waypointSet.GetWaypoints();
		if (waypoints.Length == 0)
			return;
		waypointIndex = (waypointIndex + 1) % waypoints.Length;
		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		agent.SetDestination(waypoints[waypointIndex].pos);
		agent.Resume();
	}

	/// <summary>Stops and turns to the player to talk.</summary>
	public void TalkInit()
	{
		GetComponent<NavMeshAgent>().Stop();
		if (Player.instance)
			transform.LookAt(SuperBehaviour.Flatten(Player.instance.pos) + Vector3.up * transform.position.y);
	}
}
