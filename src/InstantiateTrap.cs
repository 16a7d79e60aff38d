/*
 * Spawns toSpawnObject on activation at pos and rot. If parentObject is set, it moves the copy
 * onto that object and parents it there. With hat raised, the copy's Rigidbody is made kinematic.
 */
using UnityEngine;

public class InstantiateTrap : Trap
{
    public GameObject toSpawnObject;
    public GameObject parentObject;
    public bool hat;
    GameObject instance;

    public override void Activate()
    {
        base.Activate();

        instance = Instantiate(toSpawnObject, pos, rot) as GameObject;
        if (parentObject != null)
        {
            instance.transform.position = parentObject.transform.position;
            instance.transform.rotation = parentObject.transform.rotation;
            // Position and rotation are copied before parenting, so the copy starts exactly at the
            // parent's origin.
            instance.transform.parent = parentObject.transform;
        }

        // Requires a Rigidbody on the spawned root object. instance keeps only the most recent
        // copy.
        if(hat)
            instance.GetComponent<Rigidbody>().isKinematic = true;
    }
}
