/*
 * When activated, hands the assigned weapon to the player instance.
 */
using UnityEngine;

public class EquipToPlayerTrap : Trap
{
    public NewWeapon weapon;

    public override void Activate()
    {
        base.Activate();

        Player.instance.PickupWeapon(weapon, true);
    }
}
