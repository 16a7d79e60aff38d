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
    /// Deactivate also disables the colliders, so neither call turns them back on.
    /// </summary>
    public override void Deactivate()
    {
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }

    }
}
