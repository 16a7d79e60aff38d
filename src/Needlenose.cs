/*
 * A turret-like enemy that hides while asleep and shoots acorn bullets from its head. Start loads
 * the bullet prefab, pre-spawns one acorn held at the head, forces sleep and turns the collider
 * off. Each frame the base state machine runs first, then the aim blend values are eased toward
 * the target. The Shoot animation event fires the held acorn, spawns the next one and calls
 * EngageInit two seconds later, while EngageUpdate sends it back into hiding whenever the target
 * comes within 5 units.
 */
using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

public class Needlenose : EnemyScript {
	public static List<WEntity> needlenoses = new List<WEntity>();

	[Header("Needlenose Parameters")]
	[Tooltip("Raise to stop this Needlenose aiming up and down, it will only aim left and right")]
	public bool lockPitchAiming;
	GameObject acornPrefab;
	AcornBullet myAcorn;

	protected override void Start () {
		base.Start();

		// Load the acorn prefab from Resources
		acornPrefab = Resources.Load<GameObject>("AcornBullet");
		SpawnNewAcorn();

		SleepInit();

		col.enabled = false;
	}

	protected override void Update () {
		base.Update();
		TrackTarget();
	}

	protected override void SleepInit() {
		anim.SetTrigger("Hide");
		targetable = false;
		state = States.sleep;
		// Animator triggers stay set until consumed, so stale ones are cleared to keep them from
		// firing after Hide.
		anim.ResetTrigger("Flinch");
		anim.ResetTrigger("Stun");
		anim.ResetTrigger("Recover");
		anim.ResetTrigger("Attack");
	}

	protected override void SleepUpdate() {
		// Stay hidden while the target is too close
		if (target && DistanceToTarget() < 5) { return; }
	
		base.SleepUpdate();
	}

	protected override void SleepEnd() {
		anim.ResetTrigger("Hide");
		targetable = true;
		base.SleepEnd();
	}

	protected override void EngageUpdate() {
		if (DistanceToTarget() < 5) {
			SparklerManager.Emit("SurpriseGlyph", head.pos + (Vector3.up * 0.8f));
			SleepInit();
		}
		else {
			base.EngageUpdate();
		}
	}

	/// This is called from the Attack animation
	[UsedImplicitly]
	private void Shoot() {
		// Animation events can still arrive after death or after the state has moved on, so the
		// shot is skipped then.
		if (isDead || state != States.attack) { return; }
		// Sparkle: NeedleSpit
		SparklerManager.Emit("NeedleSpit", head.pos, head.fwd);

		// Shoot
		myAcorn.Shoot(lockPitchAiming ? target.head.pos.Flat() + Vector3.up * head.pos.y : target.head.pos);
		sound.Play("Shoot");
		SpawnNewAcorn();
		Invoke("EngageInit", 2);
	}

	private void SpawnNewAcorn() {
		GameObject acornObject = Instantiate(acornPrefab, head.pos, head.rot) as GameObject;
		if (acornObject) { myAcorn = acornObject.GetComponent<AcornBullet>(); }
		if (myAcorn) { myAcorn.Init(head.transform, this); }
		// Every new acorn rerolls the attack cooldown, so both Start and each shot set a fresh
		// delay.
		RollAttackCooldown();
	}

	private void TrackTarget() {
		if (target) {
			Vector3 tarDir = transform.InverseTransformPoint(target.head.pos);
			// Angle in the local horizontal plane, in radians: a target straight to the right
			// gives π/2, so X is set to -π/2.
			float angle = Mathf.Atan2(tarDir.x, tarDir.z);
			anim.SetFloat("X", -angle, 0.1f, Time.deltaTime);
			if (!lockPitchAiming) {
				float anglePitch = (target.head.pos - head.pos).y / Flatten(tarDir).sqrMagnitude;
				anim.SetFloat("Y", anglePitch, 0.1f, Time.deltaTime);
			}
		}
		else {
			anim.SetFloat("X", 0, 0.1f, Time.deltaTime);
			anim.SetFloat("Y", 0, 0.1f, Time.deltaTime);
		}
	}

	public override bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
		bool result = base.Hurt(damage, type, dir, fromPlayer);
		if (isDead) return result;

		RollAttackCooldown();

		// Flinches only when awake, leaving a hidden Needlenose in its sleep state.
		if (state != States.sleep) { InactiveInit("Flinch", false); }

		return result;
	}

	protected override void Die() {
		base.Die();
		if (hitByPlayer) { CheevoManager.IncrementStat(eStats.NeedlenosesSlain); }
        anim.CrossFade("DIE", 0.1f);
	}

	[UsedImplicitly]
	private void DisableCol() {
		if (col) { col.enabled = false; }
	}

	#region Private functions
	protected override void AddToTypeLists() { needlenoses.Add(this); }

	protected override void RemoveFromTypeLists() { needlenoses.Remove(this); }
	#endregion
}
