/*
 * Boss projectile that Init aims at one of six equally likely points and launches with a single
 * force of speed. The aim uses either the current or the predicted target, each raised one unit,
 * with a jitter of 1, weakRandom (5) or strongRandom (10) units, so two of every six shots take
 * the wide spread. Damage is dealt only once, on the first collision with anything but the owner.
 */
using UnityEngine;
using SolriVia;

[RequireComponent (typeof (Rigidbody))]
//A Boss' bullets strike at the player with a possible chance of missing
public class BossBullet : WardenBehaviour {
    GameObject owner;
    bool dead;

    DamageTypes damageType = DamageTypes.stab;
    int damage = 19;
    float weakRandom = 5f;
    float strongRandom = 10f;
    float speed = 4000;


    public void Init (GameObject myOwner, Vector3 target, Vector3 targetPredicted) {
        this.owner = myOwner;

        target += Vector3.up;
        targetPredicted += Vector3.up;

        switch (Random.Range (0, 6)) {
            case 0:
                transform.LookAt (target + UnityEngine.Random.insideUnitSphere);
                break;
            case 1:
                transform.LookAt (target + UnityEngine.Random.insideUnitSphere * weakRandom);
                break;
            case 2:
                transform.LookAt (targetPredicted + UnityEngine.Random.insideUnitSphere);
                break;
            case 3:
                transform.LookAt (targetPredicted + UnityEngine.Random.insideUnitSphere * weakRandom);
                break;
            case 4:
                transform.LookAt (target + UnityEngine.Random.insideUnitSphere * strongRandom);
                break;
            case 5:
                transform.LookAt (targetPredicted + UnityEngine.Random.insideUnitSphere * strongRandom);
                break;
        }

        rb.AddForce (transform.forward * speed);
    }

    /// <summary>
    /// Effects play on every collision, but the dead flag limits damage to the first non-owner
    /// contact. After that contact the body freezes, its collider turns off, and it is removed one
    /// second later.
    /// </summary>
    void OnCollisionEnter (Collision other) {

        SparklerManager.Emit ("DustPuff", other.contacts [0].point);
        SparklerManager.Emit ("HitSpark", other.contacts [0].point, other.contacts [0].normal);

        if (!dead && other.gameObject != owner) {
            SendHurt (other.transform, damage, damageType, other.transform.position - other.contacts [0].point);
            rb.isKinematic = true;
            col.enabled = false;
            dead = true;
            Destroy (gameObject, 1f);
        }

    }
}
