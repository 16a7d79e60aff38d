using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The Mudmen are lumbering, goofy sculpted wardens. They are basically all themselves and 3-4 Tweakmen at once
/// They are used to lead into the super tweak puzzles and are a bit of an early-mid game mini-boss
/// </summary>
public class Mudman : EnemyScript {
	[Header("Mudman Parameters")]

	float barkTimer;

	[ReadOnly]
	public Trap wakeTrap;

	public static List<WEntity> mudmen = new List<WEntity>();

    #region Regular behaviour
	protected override void Start() {
		// The first bark comes after a random delay; the int overload of Random.Range gives whole
		// seconds from 9 to 19.
		barkTimer = Random.Range(9, 20);
		base.Start();
		// The weapon starts disabled; the Mudman deals no damage until its attacks enable it.
		DisableWeapon();

        // Make sure to drop back to the sleeping state if Mudman was dragged into a scene without it having been woken up
		if (state == States.idle) { SleepInit(); }
	}

	protected override void SleepUpdate() {
		// Play the drowsy barking sound every so often while asleep
		if (barkTimer <= 0) {
			sound.Play("Bark");
			// Later barks come every 5 to 19 whole seconds.
			barkTimer = Random.Range(5, 20);
		}
		else { barkTimer -= Time.deltaTime; }

		base.SleepUpdate();
	}
	#endregion

    #region Custom behaviour
	protected override void SleepEnd() {
        sound.Play("Wake");
		base.SleepEnd();
	}

	protected override void AttackEnd() {
		base.AttackEnd();
		// Pivoting is turned back on after each attack and turned off at the mid-attack spin.
		stats.pivotAttacking = true;
	}

    #region Animation Events
	/// <summary>
	/// Called from the attack animations once at the halfway point (when the body spins around)
	/// </summary>
	[UsedImplicitly]
	private void SpinAttackCallback() {
		sound.Play("Spin");
		stats.pivotAttacking = false;
	}

	/// <summary>
	/// Called by animation events on the Attack and Die animation as it smashes onto the floor to create a terrifying stomp
	/// </summary>
	[UsedImplicitly]
	private void Slam() {
        // Sparkle: Stomp
    	SparklerManager.Emit("MudSmash-Big", pos + fwd * 2);

    	if (DistanceToPlayer() < 20) CamRig.Shake(0.5f, 0.5f);
	    sound.Play("Slam");
	}
	#endregion

	/// <summary> Custom behaviour that makes Mudman shake the ground with the impact of its footstep, and to create a stomping effect while running </summary>
	protected override void Footstep() {
		if (nav) {
			// Stomp effects only show while the agent moves faster than about 0.32 units/s, which
			// is the square root of 0.1.
			if (nav.velocity.sqrMagnitude > 0.1f) {
				// Sparkle: Stomp
				SparklerManager.Emit("MudSmash-Small", pos + fwd);
				if (DistanceToPlayer() < 20) CamRig.Shake(0.3f, 0.2f);
			}
		}
		base.Footstep();
	}
	#endregion

    #region End behaviour
	protected override void Die() {
        base.Die();
		sound.Play("Death");

		// Kill off any associated Tweakmen that are still alive
		var tweakies = GetComponentsInChildren<EnemyScript>();

		foreach (EnemyScript tweaky in tweakies) {
			if (tweaky.isDead) continue;
			// 999 magical damage with no direction is used to finish off child enemies.
			tweaky.Hurt(999, DamageTypes.magical, Vector3.zero);
		}

		if (hitByPlayer) {
			CheevoManager.IncrementStat(eStats.MudmenSlain);
		}
	}

	/// <summary>
	/// Called from this Mudman's death animation when the landing smashes with a mighty thud, rupturing the traps around it
	/// </summary>
	public void WakeTraps() {
		if (wakeTrap != null) {
			wakeTrap.Activate();
		}
	}
	#endregion

	#region Private functions
	protected override void AddToTypeLists() { mudmen.Add(this); }

	protected override void RemoveFromTypeLists() { mudmen.Remove(this); }
	#endregion
}
