/*
 * Runs the base activation, then destroys the target's GameObject together with its children.
 */
using UnityEngine;

public class DestroyGameObjectTrap : Trap
{
    public Transform target;

    public override void Activate()
    {
        base.Activate();

        Destroy(target.gameObject);
    }
}
