/*
 * Applies an explosion centred on this trap to each listed Rigidbody. The force is drawn per body
 * between minForceStrength and forceStrength, or fixed at forceStrength when the minimum is zero.
 */
using UnityEngine;

public class ExplosiveForceTrap : Trap
{
    public Rigidbody[] rbs;
    public float minForceStrength;
    public float forceStrength = 1000f;
    public float forceRadius = 10f;

    private float actualForceStrength;

    public override void Activate()
    {
        foreach (Rigidbody rb in rbs)
        {
            if (minForceStrength != 0)
            {
                actualForceStrength = Random.Range(minForceStrength, forceStrength);
            }
            else
            {
                actualForceStrength = forceStrength;
            }
            rb.AddExplosionForce(actualForceStrength, transform.position, forceRadius);
            // Runs once per body, so base.Activate is not called at all when rbs is empty.
            base.Activate();
        }
    }
}
