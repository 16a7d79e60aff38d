/*
 * Boss projectile moved by hand each frame instead of by physics. Init aims it at the player with
 * random spread and schedules its removal after 10 s. Update advances it and can steer it, and the
 * first trigger contact stops it.
 */
using SolriVia;
using UnityEngine;
using System;

//Travels In a direction, with an amount of random spread at the beginning. Will possibly track the player mid-flight
public class BossTrackingShot : SuperBehaviour {
    public float delayBeforeDestroy;
    [Tooltip ("These objects will be disabled when the projectile makes contact with something. useful for disabling main projectile art.")]
    public Transform disableOnHitObjects;

    Vector3 vel;
    [ReadOnly]
    public GameObject OnHitSound;

    float moveSpeed, trackingSpeed;
    bool flying = true;

    /// <summary>
    /// The spread is added to a unit direction toward the player. vel is not normalized, and its
    /// length also scales the travel speed in Update.
    /// </summary>
    public void Init (float moveSpeed, float trackingSpeed, float startSpread) {
        vel = (Player.instance.pos - pos).normalized + UnityEngine.Random.insideUnitSphere * startSpread;
        Destroy (gameObject, 10f);
        this.moveSpeed = moveSpeed;
        this.trackingSpeed = trackingSpeed;
    }

    /// <summary>
    /// Speed grows by one unit per second of flight. Steering turns vel toward the player by at
    /// most trackingSpeed radians per second without changing its length, and it turns the forward
    /// axis to match.
    /// </summary>
    void Update () {
        if (flying) {
            pos += vel * Time.deltaTime * moveSpeed;
            if (trackingSpeed > 0) {
                vel = Vector3.RotateTowards (vel, (Player.instance.pos - pos).normalized, Time.deltaTime * trackingSpeed, 0);
                fwd = vel;
            }
            moveSpeed += Time.deltaTime;
        }
    }

    void OnTriggerEnter (Collider other) {
        // The hit-sound object is detached so it outlives the projectile, then it is removed after
        // 2 s.
        OnHitSound.transform.parent = null;
        OnHitSound.SetActive (true);
        Destroy (OnHitSound, 2);
        CamRig.Shake (1, 1);
        SparklerManager.Emit ("HitFlash", pos);
        transform.GetComponent<Collider> ().enabled = false;
        transform.GetComponent<Rigidbody> ().velocity = Vector3.zero;
        if (disableOnHitObjects != null)
            disableOnHitObjects.gameObject.SetActive (false);
        flying = false;
        Destroy (gameObject, delayBeforeDestroy);
    }
}
