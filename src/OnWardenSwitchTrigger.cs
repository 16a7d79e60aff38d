using System.Collections.Generic;

/// <summary>
/// Fires its traps each time the player switches to another form.
/// </summary>
public class OnWardenSwitchTrigger : TrapTrigger
{
	static readonly List<OnWardenSwitchTrigger> triggers = new List<OnWardenSwitchTrigger>();

	void OnEnable()
	{
		triggers.Add(this);
	}

	void OnDisable()
	{
		triggers.Remove(this);
	}

	/// <summary>The player has switched form: every enabled trigger fires its traps.</summary>
	public static void WardenSwitch()
	{
		foreach (OnWardenSwitchTrigger trigger in triggers.ToArray())
			trigger.ActivateTraps();
	}
}
