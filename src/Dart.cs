/*
 * A projectile that is pushed forward on Start and removes itself after four seconds. Hitting a
 * Player-tagged collider deals stab damage and knockback, then turns off its collider and drops
 * under gravity. Hitting anything else shows a dust puff and destroys the dart at once.
 */
using UnityEngine;


public class Dart : WardenBehaviour
{
    DamageTypes damageType = DamageTypes.stab;
    public int damage = 16;


    void Start()
    {
        Shoot();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            SendHurt(other.transform, damage, damageType, other.transform.position - pos, false);
            SendKnockback(other.transform, other.transform.position - pos);
            col.enabled = false;
            rb.useGravity = true;
            rb.velocity = Vector3.zero;
            SolriVia.SparklerManager.Emit("HitFlash", transform.position);
        }
        else
        {
            SolriVia.SparklerManager.Emit("DustPuff", transform.position);
            Destroy(gameObject);
        }
    }


    public void Shoot()
    {
        rb.AddForce(transform.forward * 1000 + Random.insideUnitSphere);
        Destroy(gameObject, 4.0f);
    }
}
