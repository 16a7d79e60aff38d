/*
 * Empties the player's inventory when fired, and optionally fires itself once at scene start.
 */
using UnityEngine;

public class ClearInventoryTrap : Trap
{
    public bool activateOnSceneLoad;
    public bool debugThis;

    void Start()
    {
        if (activateOnSceneLoad) Activate();
    }

	public override void Activate () {
        base.Activate();
        Player.instance.ClearInventory();
        // The log line is written only after the clear has run.
        if(debugThis) Debug.Log("Player inventory cleared.");
	}
}
