/*
 * A spinning enemy that physics, not root motion, pushes during attacks. Start takes the
 * renderer's second material as its light before base setup, disables cc, begins idling, and keeps
 * its weapon enabled. Animation events set the light colour, start or stop the spin sound, and
 * emit dust or sparks. Each spinner is tracked in the static spinners list.
 */
using UnityEngine;
using SolriVia;
using System.Collections.Generic;
using JetBrains.Annotations;

public class SpinnerScript : EnemyScript 
{
//	GLOBAL VARIABLES
	[Header("Spinner Properties")]
	[Tooltip("This curve is evaluated over the normalized time of the attack animation. (E.g. halfway through the attack animation the halfway point of the curve will be evaluated.)")]
	public AnimationCurve attackSpeedCurve;
	[Tooltip("Multiplier on top of the values of the above curve, easy way to make the whole movement change speed.")]
	[Range(0,150)] public float attackSpeedMultiplier = 5.0f;

	public   AudioSource		spinSound;
	private Material			lightMat;
	private bool				hitSomething;

	public static List<WEntity> spinners = new List<WEntity>();

    //	START & UPDATE
	protected override void Start ()
	{
		rootMotion = false;
		
		// The renderer needs at least two materials; index 1 is the light.
		lightMat = ren.materials[1];
		
		base.Start();
		
		cc.enabled = false;
		
		IdleInit();
		
		EnableWeapon();
	}

	protected override void AttackInit()
	{
		// Clearing the flag here gives every attack a fresh forward push until the next collision.
		hitSomething = false;
		
		base.AttackInit();
	}

	protected override void AttackUpdate()
	{
		base.AttackUpdate();
		
		var val = attackSpeedCurve.Evaluate(anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
		
		// With curve value 0.8 and multiplier 5, the forward acceleration is 4. After a collision
		// it becomes -2, pushing the spinner back.
		rb.AddForce(fwd * attackSpeedMultiplier * val * (hitSomething ? -0.5f : 1.0f), ForceMode.Acceleration);
		
		// The pitch follows the curve: a value of 0.8 gives a pitch of 1.5.
		spinSound.pitch = 0.7f + (val);
	}

	void OnCollisionEnter (Collision other)
	{
		// A collision on any layer other than 15 flips the attack into reverse.
		if (other.gameObject.layer != 15)
			hitSomething = true;
	}

	//	ANIMATION CALLBACK METHODS
	[UsedImplicitly]
	void EmitDust ()
	{
		SparklerManager.Emit("DustPuff", pos);
	}
	
	[UsedImplicitly]
	void EmitSparks ()
	{
		SparklerManager.Emit("HitSpark", pos, Vector3.up);
	}

	[UsedImplicitly]
	void SetLightAngry ()
	{
		StartCoroutine(LerpEmissionColour(lightMat, Color.red));
		
		sound.Play("Spin");
	}
	
	[UsedImplicitly]
	void SetLightPassive ()
	{
		StartCoroutine(LerpEmissionColour(lightMat, Color.green));
		
		sound.Stop("Spin");
	}
	
	[UsedImplicitly]
	void SetLightOff ()
	{
		StartCoroutine(LerpEmissionColour(lightMat, Color.clear));
		
		sound.Stop("Spin");
	}

	protected override void AddToTypeLists()
	{
		spinners.Add(this);
	}

	protected override void RemoveFromTypeLists()
	{
		spinners.Remove(this);
	}
}
