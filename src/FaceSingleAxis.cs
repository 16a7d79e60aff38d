/*
 * Turns this object each frame toward a target point that is passed through Flatten and raised to
 * this object's own height.
 */
using UnityEngine;

public class FaceSingleAxis : SuperBehaviour {

    public Transform target;
    public bool targetPlayerInstance;

    void Start()
    {
        // When no target is assigned, the main camera's transform is used.
        if (!target) { target = Camera.main.transform; }
    }

    void Update()
    {
        // targetPlayerInstance overrides target with the player's position.
        transform.LookAt(Flatten(targetPlayerInstance ? Player.instance.pos : target.position) + Vector3.up * pos.y);
    }
}
