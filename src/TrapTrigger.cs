using UnityEngine;

/// <summary>
/// Base for triggers that switch on or off a set of traps; null slots in traps are skipped.
/// </summary>
public class TrapTrigger : WardenBehaviour {
    public Trap[] traps; //Interactables to activate
    [HideInInspector]
    public bool activated = false; //Toggles stuff

    /// <summary>
    /// Go through every trap and activate it. Also sets activated for the trigger.
    /// </summary>
	protected void ActivateTraps() {
        // Set before the traps run, so a trap that reads this flag during Activate already sees
        // true.
        activated = true;

        foreach (Trap t in traps) {
            if (t != null)
                t.Activate();
        }
    }
    
    /// <summary>
    /// Sets this trap trigger's activated variable to false and calls Deactivate() on all it's traps.
    /// </summary>
    protected void DeactivateTraps() {
        activated = false;

        foreach (Trap t in traps) {
            if (t != null)
                t.Deactivate();
        }
    }
}
