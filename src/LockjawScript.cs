using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// A spring-loaded mimic who will snap at any target that gets too close
/// </summary>
public class LockjawScript : WardenBehaviour {
	private const int minDamage = 5;
	private const int maxDamage = 25;

	// NOTE: This script is quite simpler than those which subclass from EnemyScript
	//	Instead of EnemyScript, it inherits from just plain old WardenBehaviour.
	private void OnTriggerEnter(Collider other) {
		sound.Play("Attack");
		anim.SetTrigger("Snap");
		// Each snap plays at a random speed of 0.9 to 1.1 so that neighbouring traps do not stay
		// in sync.
		anim.speed = Random.Range(0.9f, 1.1f);
	}

	// NOTE: The start of our method name is capitalized as it called from an Animator Event
	[UsedImplicitly]
	private void SnapCallback() {
		// Every collider within one unit of a point half a unit above the trap is hit, including
		// colliders that belong to the trap itself.
		foreach (var col in Physics.OverlapSphere(transform.position + (Vector3.up * 0.5f), 1f)) {
			// Random.Range over ints excludes the maximum, so damage runs from 5 to 24.
			SendHurt(col.transform, Random.Range(minDamage, maxDamage), DamageTypes.stab, col.transform.position - pos );

			Player player = col.transform.GetComponent<Player>();
			if (player) {
				// Only the player is knocked back, pushed away from the trap.
				player.FlybackInit(col.transform.position - pos);
			}

		}
	}

	[ContextMenu("Random Rotation")]
	protected void RandomRotation() {
		transform.rotation = Quaternion.Euler(Vector3.up * Random.Range(0, 360));
	}
}
