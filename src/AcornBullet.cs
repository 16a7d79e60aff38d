/*
 * Acorn projectile that grows in while held, is fired by Shoot, and hurts the first object it hits
 * that is neither on a trigger layer nor its owner, before dropping and dissolving. Init seats it
 * at a holder's origin, and Start makes the body kinematic so it rides along with that holder.
 * Shoot releases it into physics, and clearing the midair flag after a hit limits it to one
 * strike.
 */
using System;
using System.Collections;
using SolriVia;
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class AcornBullet : WardenBehaviour {

    const DamageTypes damageType = DamageTypes.stab;
    const int damage = 10;
    const int maxLifetime = 10;

    WEntity owner;
    bool midair;

    void Start () {
        StartCoroutine (Grow ());
        rb.isKinematic = true;
    }

    /// <summary>
    /// Scales from zero to one at one unit per second of frame time, so the grow-in lasts about one
    /// second.
    /// </summary>
    IEnumerator Grow () {
        transform.localScale = Vector3.zero;
        while (transform.localScale != Vector3.one) {
            transform.localScale = Vector3.MoveTowards (transform.localScale, Vector3.one, Time.deltaTime);
            yield return null;
        }
    }

    public void Init (Transform parent, WEntity myOwner) {
        this.owner = myOwner;
        this.transform.SetParent (parent);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    void OnCollisionEnter (Collision other) {
        if (other.gameObject.layer == LayerMask.NameToLayer ("Trigger") || other.gameObject.layer == LayerMask.NameToLayer ("Trigger/Player"))
            return;
        if (midair) {
            if (rb.velocity.sqrMagnitude > 0 && other.gameObject != owner.gameObject) {
                
                // The flash shows only when SendHurt reports that the hit landed; the dust and the
                // spark play either way.
                if (SendHurt (other.transform, damage, DamageTypes.stab, other.transform.position - other.contacts [0].point))
                    SparklerManager.Emit ("HitFlash", other.contacts [0].point);
                
                SparklerManager.Emit ("DustPuff", other.contacts [0].point);
                SparklerManager.Emit ("HitSpark", other.contacts [0].point, other.contacts [0].normal);

                rb.useGravity = true;
                midair = false;

                StartCoroutine (Dissolve ());
            }
        }
    }

    /// <summary>
    /// The push is 1100 along the aimed forward axis plus a jitter of up to one unit. The object is
    /// removed after maxLifetime (10 s) even if it never hits anything.
    /// </summary>
    public void Shoot (Vector3 target) {
        midair = true;
        transform.SetParent (null);
        transform.LookAt (target);
        rb.isKinematic = rb.useGravity = false;
        rb.AddForce (transform.forward * 1100 + UnityEngine.Random.insideUnitSphere);
        Destroy (this.gameObject, maxLifetime);
    }

    /// <summary>
    /// After a 3 s pause, _SliceAmount climbs from -0.1 by 0.05 every 0.05 s, about 22 steps or 1.1
    /// s, before the object is destroyed. The 10 s limit set in Shoot can remove the object first.
    /// </summary>
    private IEnumerator Dissolve () {
        float sliceAmount = -0.1f;
        yield return new WaitForSeconds (3f);
        while (sliceAmount < 1) {
            sliceAmount += 0.05f;
            this.ren.material.SetFloat ("_SliceAmount", sliceAmount);
            yield return new WaitForSeconds (0.05f);
        }
        Destroy (gameObject);
    }
}
