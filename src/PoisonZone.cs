/*
 * Deals magical damage to whatever enters. The player also gets a sad face and a poisonIntensity
 * of 2. Other objects get damage through SendHurt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonZone : WardenBehaviour {
    [Range(1, 10)]
    public int damage = 5;
    [Range(0.1f, 5)]
    public float damageInterval = 1;
    [Tooltip("Should poison zone disable it's own collider between damage intervals?")]
    public bool handleCollider = true;

    /// <summary>
    /// Unity runs a trigger handler that returns IEnumerator as a coroutine, which lets it wait
    /// here.
    /// </summary>
    IEnumerator OnTriggerEnter(Collider other) {
        Player p = other.GetComponent<Player>();
        if(p) {
            p.Hurt(damage, DamageTypes.magical, Vector3.up, false, "Collapse", true);
            p.SetFace("Sad", damageInterval);
            p.poisonIntensity = 2;
        }
        else {
            SendHurt(other.transform, damage, DamageTypes.magical, Vector3.up);
        }

        // Turning the collider off and back on after damageInterval means an object still inside
        // can trigger entry again, so it takes damage once per interval.
        if(handleCollider) {
            col.enabled = false;
            yield return new WaitForSeconds(damageInterval);
            col.enabled = true;
        }
    }
}
