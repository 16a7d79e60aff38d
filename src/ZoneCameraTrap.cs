using UnityEngine;

/// <summary>
/// While activated, the camera zones in on a target from along a line (or a plane), as a puzzle is worked.
/// </summary>
public class ZoneCameraTrap : Trap
{
	[Tooltip("The line (or plane) the camera keeps to; this object when empty")]
	public Transform zoneLine;
	[Tooltip("1: along the line's forward, 2: across the plane facing it")]
	public int zoneDimensions = 1;
	[Tooltip("What the camera looks at; the player when empty")]
	public Transform zoneTarget;
	public int fov = 60;

	public override void Activate()
	{
		base.Activate();
		CamRig.BeginZoning(zoneLine ? zoneLine : transform, zoneDimensions, zoneTarget, fov);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		CamRig.EndZoning();
	}
}
