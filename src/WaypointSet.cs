/*
 * Collects the PatrolWaypoint components on this object and its children, found anew on each call.
 */
using UnityEngine;

public class WaypointSet : MonoBehaviour {
	public PatrolWaypoint[] GetWaypoints() { return GetComponentsInChildren<PatrolWaypoint>(); }
}
