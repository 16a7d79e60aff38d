/*
 * Damage volume on a creature's body part. It starts disabled, is switched on by Enable
 * (optionally for a set time), and hurts whatever its collider touches, whether by collision or by
 * trigger. Init sets an optional owner, which is never hit, serves as the origin of hit direction
 * and knockback, and is used to skip same-named relatives when dontHitOwnKind is set. Layer 15
 * bypasses every filter and gets a spark instead of a flash, while layer 21 is never hit.
 */
using UnityEngine;
using SolriVia;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
//Hurts whatever it touches to the Collider; similar to Weapon except it doesn't pursue anything
public class NaturalWeapon : WardenBehaviour {
    public DamageTypes damageType;
    [Range(0,50)] public int damage = 10;
    public bool canSpark;
    public bool knocksBack;
    public bool dontHitOwnKind;
    public bool debugThis;
    SuperBehaviour owner;
    TrailRenderer trail;
    MeleeWeaponTrail wepTrail;

    /// <summary>
    /// In the editor, sets the default values: the collider becomes a trigger and gravity is turned
    /// off.
    /// </summary>
    void Reset() {
        if(col) col.isTrigger = true;
        if(rb) rb.useGravity =false;
    }

    void Awake () {
        this.trail = GetComponentInChildren <TrailRenderer> ();
        this.wepTrail = GetComponentInChildren <MeleeWeaponTrail> ();
        // Starting disabled means the weapon does no harm until Enable is called.
        Disable ();
    }

    public void Init (SuperBehaviour myOwner) {
        this.owner = myOwner;
    }

    public void Enable () {
        if (col) col.enabled = true;
        if (trail) trail.enabled = true;
        if (wepTrail) wepTrail.enabled = true;
    }

    public void Enable (float disableInSecs) {
        Enable ();
        // Disable is invoked by its method name after the given seconds, so renaming Disable
        // breaks this timer.
        Invoke ("Disable", disableInSecs);
    }

    public void Disable () {
        if (col) col.enabled = false;
        if (trail) trail.enabled = false;
        if (wepTrail) wepTrail.enabled = false;
    }

    /// <summary>
    /// Compares the first 11 characters ordinally. For example, "Spider Clone 1" and "Spider Clone
    /// 2" count as the same kind, while a target name shorter than 11 characters never matches.
    /// </summary>
    bool SameNameAsOwner ( string other ) {
        if (!this.owner || other.Length < 11)
            return false;
        return string.CompareOrdinal (this.owner.name, 0, other, 0, 11) == 0;
    }

    void OnCollisionEnter ( Collision other ) {
        if (this.debugThis)
            Debug.Log ( name + " collided by " + other.collider.name, other.gameObject );
        Collide (other.transform);
    }

    void OnTriggerEnter ( Collider other ) {
        if (this.debugThis)
            Debug.Log (name + " triggered by " + other.name, other.gameObject);
        Collide (other.transform);
    }

    /// <summary>
    /// Directions point from the owner when one is set, otherwise from the weapon itself, so
    /// knockback pushes targets away from the attacker's body.
    /// </summary>
    void Collide (Transform other) {
        if (other.gameObject.layer == 15) {
            SendHurt (other, this.damage, this.damageType, other.position - pos);
            if (this.canSpark)
                SparklerManager.Emit ("HitSpark", transform.position + transform.forward, transform.forward);
        } else {
            if (this.dontHitOwnKind && SameNameAsOwner (other.name))
                return;
            if (other.gameObject.layer == 21)
                return;
            if (this.owner && other.transform == this.owner.transform)
                return;
            if (this.owner) {
                if (SendHurt (other, this.damage, this.damageType, other.position - this.owner.pos)) {
                    SparklerManager.Emit ("HitFlash", this.pos);
                    if (this.knocksBack)
                        SendKnockback (other, other.position - this.owner.pos);
                }
            } else {
                if (SendHurt (other, this.damage, this.damageType, other.position - pos)) {
                    SparklerManager.Emit ("HitFlash", this.pos);
                    if (this.knocksBack)
                        SendKnockback (other, other.position - pos);
                }
            }
        }
    }

}
