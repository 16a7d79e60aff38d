/*
 * Shatters the player's active weapon when the trap fires.
 */
using UnityEngine;

public class BreakWeaponTrap : Trap
{

    public override void Activate() {
        base.Activate();
        Player.instance.ShatterActiveWeapon();
    }
}
