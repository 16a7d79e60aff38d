/*
 * When activated, passes freezeTime and a fixed state string to the player's InactiveInit.
 */
using UnityEngine;


public class FreezePlayerTrap : Trap
{
    public float freezeTime;

    public override void Activate()
    {
        Player.instance.InactiveInit("idleTime?", freezeTime);
        base.Activate();
    }
}
