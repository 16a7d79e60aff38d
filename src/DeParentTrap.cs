/*
 * Moves a transform one level up the hierarchy, or to the scene root when sendToRoot is raised.
 * The transform is overrideObject if set, otherwise this one. It can then destroy the former
 * parent. An object that is already at the root is left in place and an error is logged.
 */
using UnityEngine;


public class DeParentTrap : Trap
{
    [Tooltip("(Optional) De-parent a Game Object other than the one this script is attached to")]
    public Transform overrideObject;
    [Tooltip("Raise if you want the parent object to be destroyed when triggered")]
    public bool deleteParent;
    [Tooltip("Raise if you want the object to be placed at the base of the Hierachy")]
    public bool sendToRoot;

    public override void Activate()
    {
        if (overrideObject != null)
        {
            if(overrideObject.parent)
            {
                // The parent is cached before SetParent so that deleteParent destroys the old
                // parent, not the new one.
                Transform parent = overrideObject.parent;
                if (sendToRoot)
                    overrideObject.SetParent(null);
                else
                    overrideObject.SetParent(overrideObject.parent.parent);


                // Destroying the old parent also destroys its other children; the moved object
                // survives because it was reparented first.
                if (deleteParent)
                    Destroy(parent.gameObject);
            }
            else
            {
                Debug.LogError(name + "DeParentTrap trying to de-parent an object already at the root level of the hierarchy", this);
            }
        }
        else
        {
            if (transform.parent)
            {
                Transform parent = transform.parent;

                if (sendToRoot)
                    transform.SetParent(null);
                else
                    transform.SetParent(transform.parent.parent);


                // Same rule as above: reparenting must come before the destroy, or this object
                // would be destroyed along with its parent.
                if (deleteParent)
                    Destroy(parent.gameObject);
            }
            else
            {
                Debug.LogError("DeParentTrap is trying to de-parent an object already at the root level of the hierarchy", this);
            }
        }
    }
}
