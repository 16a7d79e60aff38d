/*
 * Checks the navigation data on bare objects: a Traversable that names the animation for a link by
 * its type and by the end that AtStart says the agent stands at, and a WaypointSet that gathers
 * its waypoints.
 */
using UnityEngine;
using Xunit;

/// <summary>The navigation data enemies read: traversable links and patrol routes.</summary>
public class NavigationDataTests : GameTest
{
	[Fact]
	public void LinkNamesTheMoveForTheEndTheAgentStandsAt()
	{
		Traversable ledge = Make<Traversable>("Ledge");
		OffMeshLink link = ledge.GetComponent<OffMeshLink>();
		link.startTransform = new GameObject("Bottom").transform;
		link.endTransform = new GameObject("Top").transform;
		link.endTransform.position = new Vector3(0f, 5f, 1f);
		// The link runs from the origin to (0,5,1). Below sits 0.5 behind the start, above sits
		// 0.5 beyond the end, and midway is halfway along, which AtStart must not count as the
		// start.
		Vector3 below = new Vector3(0f, 0f, -0.5f), above = new Vector3(0f, 5f, 1.5f), midway = new Vector3(0f, 2.5f, 0.5f);

		ledge.type = Traversable.Types.up5;
		string climb = ledge.GetAnimName(ledge.AtStart(below)), drop = ledge.GetAnimName(ledge.AtStart(above));
		ledge.type = Traversable.Types.forward7Up1;
		string jumpUp = ledge.GetAnimName(ledge.AtStart(below)), jumpDown = ledge.GetAnimName(ledge.AtStart(above));
		ledge.type = Traversable.Types.forward7;
		string across = ledge.GetAnimName(ledge.AtStart(above));
		ledge.type = Traversable.Types.none;

		Assert.Equal("CLIMB_1F5U", climb);
		Assert.Equal("JUMP_1F5D", drop);
		Assert.Equal("JUMP_7F1U", jumpUp);
		Assert.Equal("JUMP_7F1D", jumpDown);
		Assert.Equal("JUMP_7F", across);
		Assert.Null(ledge.GetAnimName(true));
		Assert.False(ledge.AtStart(midway));
	}

	[Fact]
	public void WaypointSetListsItsWaypointsInChildOrder()
	{
		WaypointSet route = Make<WaypointSet>("Route");
		PatrolWaypoint gate = Make<PatrolWaypoint>("Gate", route.transform);
		Transform tower = new GameObject("Tower").transform;
		tower.SetParent(route.transform, false);
		PatrolWaypoint stairs = Make<PatrolWaypoint>("Stairs", tower);
		PatrolWaypoint well = Make<PatrolWaypoint>("Well", route.transform);
		Make<PatrolWaypoint>("Elsewhere");

		// Stairs, nested under Tower, comes between Gate and Well, and Elsewhere, which lies
		// outside the route, is left out.
		Assert.Equal(new[] { gate, stairs, well }, route.GetWaypoints());
	}
}
