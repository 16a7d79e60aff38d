/*
 * On each activation, plays the EnergyBeam line effect from startPoint to endPoint.
 */
using UnityEngine;

public class EnergyBeamTrap : Trap
{
    public Transform startPoint;
    public Transform endPoint;

    public override void Activate()
    {
        SolriVia.TwineRenderer.Play("EnergyBeam", startPoint.position, endPoint.position);
    }
}
