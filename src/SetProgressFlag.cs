/*
 * Writes a progress flag into the save state when fired, and optionally when deactivated.
 */
using UnityEngine;

public class SetProgressFlag : Trap {

	public eProgressFlags flagToSet;

	[Tooltip("Flag boolean will be set to the same value as this property.")]
	public bool newFlagState;

    [Tooltip("Enables you to set a flag with a deactivation call.")]
    public bool canDeactivate;

	public override void Activate() {
		SetFlag(flagToSet, newFlagState);
	}

    public override void Deactivate()
    {
        if (canDeactivate)
        {
            // Deactivate writes the same newFlagState as Activate, so both calls set the flag to
            // one value.
            SetFlag(flagToSet, newFlagState);
        }
    }

	public static void SetFlag(eProgressFlags flag, bool toState) {

		// Existing keys are overwritten and missing ones are added, so setting a flag never throws
		// on a duplicate key.
		if ( SaveSystem.state.progressFlags.ContainsKey((int)flag) ) {
			SaveSystem.state.progressFlags[(int)flag] = toState;
		} else {
			SaveSystem.state.progressFlags.Add((int)flag, toState);
		}
	}


}
