/*
 * Hurts and optionally knocks back whatever touches it, whether by trigger or by collision, after
 * filtering by the other object's layer. Layers not listed in the switch always pass. The player
 * layer can be limited to one hit.
 */
using UnityEngine;
using SolriVia;
using UnityEngine.Serialization;

[RequireComponent(typeof(Rigidbody))]
public class HurtZone : WardenBehaviour {
    public DamageTypes damageType;
    public bool debugThis;
	[FormerlySerializedAs("knocksBack")]
	public bool alwaysKnockBack;

	[Tooltip("Hurt zone will be disabled after one collision with the player - this is for dynamic zones like boss attacks")]
	public bool disableAfterPlayerHit;
	private bool ignorePlayerCollisions;

    [Range(-1, 50), Tooltip("Set to -1 to disable, set to 0 to make something flinch but not do any damage, like an old-style hurt zone")]
    public int damage = 10;

    public bool hitLevelGeo = true;
    public bool hitWater = true;
    public bool hitEnemies = true;

    /// <summary>
    /// Sets up the zone when it is added in the editor. A kinematic body with no gravity stays in
    /// place.
    /// </summary>
    void Reset() {
        gameObject.tag = "Zones/HurtZone";
        gameObject.layer = 24;
        rb.useGravity = false;
        rb.isKinematic = true;
    }

    void OnCollisionEnter(Collision other) {
		Collide(other.collider);
    }

    void OnTriggerEnter(Collider other) {
		Collide(other);
    }

	public void Collide(Collider other) {
		if (debugThis)
			Debug.Log(name + " collided with " + other.name, other.gameObject);
		switch (other.gameObject.layer) {
			// The first player hit still goes ahead. Only later player contacts return early.
			case (int)WardenLayers.Player: if (ignorePlayerCollisions) return; if(disableAfterPlayerHit) ignorePlayerCollisions = true; break;
			case 15: if (!hitLevelGeo) return; break;
			case 4: if (!hitWater) return; break;
			case (int)WardenLayers.EnemyBlock: if (!hitEnemies) return; break;
		}

		// The flash appears at the point on the other collider's bounds that is closest to pos.
		SparklerManager.Emit("HitFlash", other.bounds.ClosestPoint(pos));

		// -1 skips damage entirely. 0 still sends a hurt with zero damage. The direction points
		// from the zone to the other object.
		if (damage >= 0)
			SendHurt(other.transform, damage, damageType, other.transform.position-pos);

		if (alwaysKnockBack)
			SendKnockback(other.transform, other.transform.position-pos);
	}
}
