/*
 * Base for potshot projectiles: Init records the owner. Each collision or trigger contact with
 * anything other than the owner sends damage and a hit flash; the owner is also hit when hurtOwner
 * is set. A damage of zero or less makes the projectile harmless, and subclasses extend these
 * methods by calling the base versions.
 */
using SolriVia;
using UnityEngine;

public class PotshotProjectile : WardenBehaviour {
    
    [Range(0,30)] public int damage = 5;
    public DamageTypes damageType;
    [Range(10,100)] public float speed = 30f;
    public bool hurtOwner;

    protected WEntity owner;

    public virtual void Init (WEntity _owner, Vector3 targetPos) {
        this.owner = _owner;
    }

    protected virtual void OnCollisionEnter (Collision other) {
        if (damage <= 0) return;
        if (hurtOwner || other.gameObject != owner.gameObject) {
            SendHurt (other.transform, this.damage, this.damageType, other.transform.position - other.contacts [0].point);
            SparklerManager.Emit ("HitFlash", other.contacts [0].point);
        }
    }

    protected virtual void OnTriggerEnter ( Collider other) {
        if (damage <= 0) return;
        if (hurtOwner || other.gameObject != owner.gameObject) {
            SendHurt (other.transform, this.damage, this.damageType, other.transform.position - this.pos);
            SparklerManager.Emit ("HitFlash", other.transform.position);
        }
    }
}
