using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// A minor annoyance, a mob conjured by the Tweak
/// </summary>
public class MudsquirtScript : EnemyScript {
	public static List<MudsquirtScript> minimuds = new List<MudsquirtScript>();

	protected override void Start() {
		sound.Play("Wake");
		// Every squirt explodes 15 seconds after spawning at the latest.
		Invoke("ExplodeCallback", 15f);
		base.Start();
	}

	protected override void IdleUpdate() {
		TargetPlayer(true);
		base.IdleUpdate();
	}

	protected override void AttackInit() {
		// Attacking, being hurt and being stunned all end in the same delayed explosion. Repeated
		// calls queue more Invokes, but Destroy on the first one cancels the rest.
		Invoke("ExplodeCallback", 0.3f);
	}

	public override bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
		// The mud's too fragile to handle being hit
		//	Will SPLASH in the face if anybody tries making any contact with it!
		Invoke("ExplodeCallback", 0.3f);
		// Damage is ignored and reported as accepted.
		return true;
	}

	protected override void Stun() {
		// Same deal as above
		Invoke("ExplodeCallback", 0.3f);
	}

	// NOTE: Called by name through Invoke
	[UsedImplicitlyAttribute]
	private void ExplodeCallback() {
		CamRig.Shake(1, 1);

    	// Sparkle: BombShockwave, ExplosionSmoke, ExplosionVolumetric-Mud

    	SparklerManager.Emit("BombShockwave", head.pos);
    	SparklerManager.Emit("ExplosionSmoke", head.pos);
    	SparklerManager.Emit("ExplosionVolumetric-Mud", head.pos);

		// Die runs before Destroy so that death handling happens while the object is still alive.
		Die();
		Destroy(gameObject);
	}

	#region Private functions
	protected override void AddToTypeLists() { minimuds.Add(this); }

	protected override void RemoveFromTypeLists() { minimuds.Remove(this); }
	#endregion
}
