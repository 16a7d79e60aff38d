using UnityEngine;

/// <summary>
/// The lock-on reticle over the player's target.
/// </summary>
public static class TargetReticle
{
	public enum Modes
	{
		active
	}

	internal static Transform target;
	internal static Modes mode;

	public static void ChangeTarget(Transform newTarget, Modes newMode)
	{
		target = newTarget;
		mode = newMode;
	}

	public static void NoTarget()
	{
		target = null;
	}
}
