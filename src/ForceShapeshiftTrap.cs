/*
 * Forces the player into the chosen form, passed as its integer value, then runs the base
 * activation.
 */
using UnityEngine;

public class ForceShapeshiftTrap : Trap
{
    public WardenForms form;
    public bool playAnim;

    public override void Activate()
    {
        Player.instance.StartShapeshift((int)form, playAnim);
        base.Activate();
    }
}
