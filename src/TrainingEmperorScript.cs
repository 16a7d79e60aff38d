/*
 * A training boss whose blocking depends on mode. Normal mode never blocks. mustTarget opens only
 * while the player targets it. mustDodge opens while the targeting player dodges and closes again
 * three seconds later. Block and Unblock blend the block animation layer and switch vulnerability
 * and physics layer together, and hits on a blocking boss fire an optional trap.
 */
using UnityEngine;
using SolriVia;
using JetBrains.Annotations;

public class TrainingEmperorScript : EnemyScript 
{
	//	GLOBAL VARIABLES
	[Header("Training Emperor Parameters")]
	public Mode mode;
	public Trap trapOnInvincibleHit;

	private int blockLayer;

	public enum Mode
	{
		normal = 0,
		mustTarget = 10,
		mustDodge = 20,
	}

	protected override void Start () 
	{
		ManuallySetSoapboxManager(GetComponentInChildren<SoapboxManager>());
		base.Start();
		HeadIKOn();
		rootMotion = true;
		
		blockLayer = anim.GetLayerIndex("Block Sync Layer");

		if (myWeapon) {
			myWeapon.transform.localEulerAngles = new Vector3(0, 0, 180);
		}
		
		target = Player.instance;
		
		ChaseInit();

		if (mode == Mode.mustDodge) {
			Block();
		} else if (mode == Mode.mustTarget) {
			Block();
		}
	}
	
	protected override void Update()
	{
		if (isDead)
			target = null;
		
		// With no target, or once dead, TarAngle is fed 0.
		anim.SetFloat("TarAngle", target ? SignedRadiansToTarget() : 0);
		
		base.Update();

		switch (mode)
		{
			case Mode.mustTarget:
			{
				
				if (Player.instance.isTargeting && Player.instance.target == this) {
					Unblock();
				}
				else {
					Block();
				}
			} break;
			
			case Mode.mustDodge:
			{
				if (Player.instance.isTargeting && Player.instance.target == this && Player.instance.state == Player.States.dodging) {
					Unblock();
				}
				else { 
					// Every frame without a dodge queues another Block three seconds out.
					// Unblock's CancelInvoke clears all pending calls.
					Invoke("Block", 3.0f);
				}
			} break;
		}
	}

	void Block() {
		anim.StepLayerWeight(blockLayer, 1, 2);
		vulnerable = false;
		gameObject.layer = (int)Layers.VulnerableBoss;
	}

	void Unblock() {
		CancelInvoke();
		anim.StepLayerWeight(blockLayer, 0, 2);
		vulnerable = true;
		gameObject.layer = (int)Layers.Attackable;
	}

	/// <summary>
	/// Hits on a blocking boss still reach base.Hurt. base.Hurt always gets fromPlayer as false,
	/// and the method always returns true.
	/// </summary>
	public override bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		if (!vulnerable) {
			if (trapOnInvincibleHit) {
				trapOnInvincibleHit.Activate();
			}
			SparklerManager.Emit("HitFlash", pos);
		} else if (mode == Mode.mustDodge) {
			// In mustDodge mode a landed hit closes the guard 0.1 seconds later.
			Invoke("Block", 0.1f);
		}
		
		base.Hurt(damage, type, dir, false);
		return true;
	}
	
	protected override void AddToTypeLists()
	{
	}

	protected override void RemoveFromTypeLists()
	{
	}
}
