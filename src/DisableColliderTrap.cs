/*
 * Switches every listed collider off on Activate and back on on Deactivate.
 */
using UnityEngine;

public class DisableColliderTrap : Trap
{
    public Collider[] colliders;

    public override void Activate()
    {
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }
    }

    /// <summary>
    /// Deactivate turns the colliders back on.
    /// </summary>
    public override void Deactivate()
    {
        foreach (Collider col in colliders)
        {
            col.enabled = true;
        }

    }
}
