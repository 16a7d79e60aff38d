/*
 * Triggers a collapse. It halves game speed, puts the player into an inactive jump, swaps two
 * objects, and frees every child rigidbody with random spin and outward and downward force.
 */
using UnityEngine;

public class CollapsingBrickArea : Trap
{
    public GameObject toEnable;
    public GameObject toDisable;

    public override void Activate()
    {
        Time.timeScale = 0.5f;
        Player.instance.InactiveInit("animTrigger?", "Jump");
        if (toDisable != null) toDisable.SetActive(false);
        if (toEnable != null) toEnable.SetActive(true);

        foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = false;
            rb.AddTorque(Random.insideUnitSphere * 200);
            // The explosion is centred one unit above this object with radius 100, so every child
            // within that radius is pushed outward.
            rb.AddExplosionForce(200, transform.position + Vector3.up, 100);
            rb.AddForce(Vector3.down * 100);
            // Trigger colliders take no physical contacts, so the freed bricks fall through other
            // geometry instead of piling up.
            rb.GetComponent<Collider>().isTrigger = true;
        }
    }
}
