/// <summary>
/// Base of everything a level activates: triggers fire traps, and traps fire other traps.
/// </summary>
public abstract class Trap : WardenBehaviour
{
	/// <summary>Makes every trap that checks it log what it does.</summary>
	public static bool debugAllTraps;

	/// <summary>Whether the trap was last activated rather than deactivated.</summary>
	public bool activated;

	public virtual void Activate()
	{
		activated = true;
	}

	public virtual void Deactivate()
	{
		activated = false;
	}
}
