using System.Collections;
using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The Polto is our monstrous berserker soldier of the Tweak
/// Dual wields mudclubs and has a few quirky behaviours of its own
/// </summary>
[RequireComponent(typeof(CharacterController), typeof(NavMeshAgent), typeof(Collider))]
public class NewPoltoScript : EnemyScript {
	public static List<WEntity> polto = new List<WEntity>();

    [Header("Polto Parameters")]
	[SerializeField]
	private PoltoArchetypes archetype;

	private float strafe;
	private bool hasTaunted;

	protected override void Start() {
		base.Start();
		// Each Polto gets a random size between 90% and 110%.
		transform.localScale *= Random.Range(0.9f, 1.1f);
		// The CharacterController starts off; ActivateRagdoll also keeps it off.
		cc.enabled = false;

		// Ragdoll parts start kinematic, and every child collider is disabled; the main collider
		// is then turned back on.
		DeactivateRagdoll();
		HeadIKOn();

		StartCoroutine(RunIdleBehaviours());
		if (myWeapon) { myWeapon.transform.localEulerAngles = new Vector3(0, 0, 180); }

		// Make sure to drop back to the idle state if Polto was dragged into a scene without its anim weapon having been toggled
		if (state == States.idle) { IdleInit(); }
	}

	protected override void Update() {
		anim.SetFloat("Strafe", strafe, 0.1f, Time.deltaTime);

		// HIT IT
		base.Update();
	}

	protected override void IdleInit() {
		base.IdleInit();
		anim.SetBool("InCombat", false);
		anim.SetFloat("CombatAggro", 0);
		strafe = 0;
		if (myWeapon && myWeapon.offHandLoc != null) { HandIKOff(); }
	}

	protected override void ChaseInit() {
		// The alert fires once per Polto, and only when the target is within 20 degrees and beyond
		// half of vision range.
		if (target && AngleToTarget() < 20f && DistanceToTarget() > visionRange / 2 && !hasTaunted) {
			InactiveInit("Alert", false);
			hasTaunted = true;
		}
		else {
			base.ChaseInit();
			anim.SetBool("InCombat", true);
			anim.SetFloat("CombatAggro", 1);
			strafe = 0;
			// Chasing uses agent movement, while engaging uses root motion.
			rootMotion = false;
			if (myWeapon && myWeapon.offHandLoc != null) { HandIKOn(); }
		}
	}

	protected override void ChaseUpdate() {
		base.ChaseUpdate();
		if (!target) {
			IdleInit();
			return;
		}
		if (state != States.chase) { return; }
		// Medium archetypes charge from far away. Light ones pounce only when both straight-line
		// and path distance fall between 50% and 60% of vision range and the target is within 15
		// degrees.
		if (archetype == PoltoArchetypes.medium && stats.mood == Moods.aggressive && AngleToTarget() < 10 && DistanceToTarget() > visionRange / 2 && nav.remainingDistance > visionRange / 2) { Charge(); }
		else if (archetype == PoltoArchetypes.light && stats.mood == Moods.aggressive && DistanceToTarget() > visionRange * 0.5f && DistanceToTarget() < visionRange * 0.6f && //Between MEDIUM and FAR away...
				nav.remainingDistance > visionRange * 0.5f && nav.remainingDistance < visionRange * 0.6f &&                                                               //Same as far!!
				AngleToTarget() < 15) { Pounce(); } // So close! Pounce!
	}

	protected override void EngageInit() {
		base.EngageInit();
		anim.SetBool("InCombat", true);
		anim.SetFloat("CombatAggro", 1);
		// Each engagement picks a random strafe between -1 and 1, which Update smooths into the
		// animator.
		strafe = Random.Range(-1f, 1f);
		rootMotion = true;
	}

	protected override void Die() {
		base.Die();

		if (hitByPlayer) { CheevoManager.IncrementStat(eStats.PortosSlain); }
	}

    #region Animation Events
	/// <summary>
	/// Called from the Death animation. Hastens the ragdoll death and guarantees weapon drop
	/// <seealso cref="DropWeapon"/>
	/// </summary>
	[UsedImplicitly]
	private void ActivateRagdoll() {
		foreach (var col in GetComponentsInChildren<Collider>()) { col.enabled = true; }

		foreach (var rb in GetComponentsInChildren<Rigidbody>()) {
			rb.isKinematic = false;
			// Each body gets the animator's last frame of movement as its velocity, so the ragdoll
			// keeps moving the way it was going.
			rb.velocity = anim.deltaPosition / Time.deltaTime;
		}

		anim.enabled = false;
		col.enabled = false;
		if (cc) { cc.enabled = false; }
	}
	#endregion

	/// <summary>
	/// Sets up Polto's ragdoll by turning off all the Colliders and Rigidbodies
	/// </summary>
	private void DeactivateRagdoll() {
		foreach (var col in GetComponentsInChildren<Collider>()) { col.enabled = false; }

		foreach (var rb in GetComponentsInChildren<Rigidbody>()) { rb.isKinematic = true; }

		anim.enabled = true;
		col.enabled = true;
	}

	/// <summary>
	/// While idle, jot down little things each full play through the idle animation so this Polto seems a bit more like he's doing his own thing instead of being in a loop
	/// </summary>
	private IEnumerator RunIdleBehaviours() {
		// Behaviours Layer Weight
		int layerIndex = anim.GetLayerIndex("IdleBehaviours");
		float idleTimer = 0;

		// Run all the time
		while (!isDead) {
			// Default state only (no attacks, etc)
			if (anim.GetCurrentAnimatorStateInfo(0).IsName("Default")) {
				// Not moving
				if (nav.velocity.sqrMagnitude <= 0 ) {
					// Chill cooldown
					idleTimer -= Time.deltaTime;

					if (idleTimer <= 0) {
						// Do the thing!
						anim.StepLayerWeight(layerIndex, 1, 2);
					}
				}
				// No behaviours while moving
				else { idleTimer = 6f; anim.StepLayerWeight(layerIndex, 0, 2); }
			}
			// No behaviours while doing something
			else { idleTimer = 6f; anim.StepLayerWeight(layerIndex, 0, 2); }
			yield return null;
		}
	}

	#region Private functions
	protected override void AddToTypeLists() { polto.Add(this); }

	protected override void RemoveFromTypeLists() { polto.Remove(this); }
	#endregion

	private enum PoltoArchetypes {
		unarmed = 0,
		light = 1,
		medium = 2,
		heavy = 3
	}
}
