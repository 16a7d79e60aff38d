/*
 * A Tsarr enemy whose archetype is written to the Animator and chooses special moves. Shamblers
 * pounce, and claymores and behemoths charge, when the target is between half and 0.6 of vision
 * range and within 15 degrees. Detonators explode instead of attacking, hurting everything within
 * 3 units before dying. Other non-behemoths burst into gibs on death, and each tsarr joins the
 * static tsarri list.
 */
using UnityEngine;
using SolriVia;
using System.Collections.Generic;
using JetBrains.Annotations;

public class Tsarr : EnemyScript
{
	public enum TsarrArchetypes
	{
		none = 0,
		shambler = 1,
		claymore = 2,
		duelist = 3,
		soldier = 4,
		detonator = 5,
		behemoth = 6,
	}
//	GLOBAL VARIABLES
	[Header("Tsarr Parameters")]
	public TsarrArchetypes archetype;
	public Rigidbody[] gibs;
	public bool startSleeping;
	private bool hasTaunted;

	private float strafe;
	
	public static List<WEntity> tsarri = new List<WEntity>();

//	INITIALIZATION
	bool started;
	protected override void Start()
	{
		ManuallySetSoapboxManager(GetComponentInChildren<SoapboxManager>());
		
		base.Start();
		HeadIKOn();
		
		// The gibs stay hidden until Dismantle activates them.
		foreach (var rb in gibs)
		{
			if (rb)
				rb.gameObject.SetActive(false);
		}
		
		InitAnimator();
		
		started = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (started) {
			InitAnimator();
		} 
		
		if (started) {
			nav.enabled = true;
		}
	}

	void InitAnimator()
	{
		if (archetype == TsarrArchetypes.none)
		{
			Debug.LogError(name + " has no Tsarr archetype set", this);
		}
		else
		{
			anim.SetInteger("Archetype", (int)archetype);
		}
		
		// startSleeping forces the sleep state each time this runs, including every re-enable.
		if (startSleeping)
		{
			SleepInit();
			anim.Play("SLEEP");
		}
		else if (state == States.idle)
		{
			IdleInit();
		}
	}

	//	UPDATE & FIXEDUPDATE
	protected override void Update()
	{
		// Strafe eases toward its random value at 10 units per second.
		anim.SetFloat("Strafe", Mathf.MoveTowards(anim.GetFloat("Strafe"), strafe, Time.deltaTime * 10.0f));
		
		if (target)
		{
			anim.SetFloat("TarDist", DistanceToTarget());
			// Angles within 0.1 radians are fed as 0.
			anim.SetFloat("TarAngle", anim.GetFloat("TarAngle").Step(Mathf.Abs(SignedRadiansToTarget()) > 0.1f ? SignedRadiansToTarget() : 0.0f, 0.2f));
		}
		else
		{
			anim.SetFloat("TarAngle", anim.GetFloat("TarAngle").Step(0, 0.2f));
		}

		switch (archetype)
		{
			case TsarrArchetypes.shambler:
				TryPounce();
				break;
			
			case TsarrArchetypes.claymore:
			case TsarrArchetypes.behemoth:
				TryCharge();
				break;
		}

		base.Update();
	}

	void TryPounce()
	{
		if (!target) {
			return;
		}

		// With a vision range of 20, a pounce triggers between 10 and 12 units from the target.
		if (DistanceToTarget() > visionRange * 0.5f && 
		    DistanceToTarget() < visionRange * 0.6f && 
		    AngleToTarget() < 15.0f) {
			Pounce();
		};
	}
	
	void TryCharge()
	{
		if (!target) {
			return;
		}

		if (DistanceToTarget() > visionRange * 0.5f && 
			DistanceToTarget() < visionRange * 0.6f && 
			AngleToTarget() < 15.0f) {
				Charge();
			};
	}

	protected override void IdleInit()
	{
		rootMotion = false;
		
		base.IdleInit();
		
		strafe = 0;
	}

	protected override void ChaseInit()
	{
		rootMotion = false;
		
		base.ChaseInit();

		// Only the first chase plays the Alert reaction, through InactiveInit.
		if (!hasTaunted)
		{
			InactiveInit("Alert", false);
			hasTaunted = true;
		}
	}

	protected override void EngageInit()
	{
		rootMotion = true;

		base.EngageInit();
		
		strafe = Random.Range(-1.0f, 1.0f);
	}

	protected override void AttackInit()
	{
		// Detonators skip the base attack: the Explode trigger plays, and ExplodeCallback later
		// deals the damage.
		if (archetype == TsarrArchetypes.detonator)
		{
			anim.SetTrigger("Explode");
			InactiveInit();
			return;
		}
		
		rootMotion = true;
		
		base.AttackInit();
		
		sound.Play("AttackVO");
	}

	
	[UsedImplicitly]
	void ExplodeCallback()
	{
		SparklerManager.Emit("MudSmash-Big", transform.position + transform.forward * 1.7f);
		CamRig.Shake(1.0f, 1.0f);
		
		// Every collider within 3 units, whatever its layer, is sent 5 magical damage and a
		// knockback directed away from this tsarr.
		var cols = Physics.OverlapSphere(transform.position, 3);
		
		foreach(Collider col in cols)
		{
			SendHurt(col.transform, 5, DamageTypes.magical, col.transform.position - pos);
			SendKnockback(col.transform, col.transform.position - pos);
		}
		
		Die();
	}

	[UsedImplicitly] void SwordDragEvent ()
	{
		SparklerManager.Emit("DustPuff", pos + transform.right * -0.6f + transform.forward * -1.5f);
	}

	public override void TargetFound(WEntity e, bool alertGroup)
	{
		sound.Play("BarkVO");

		base.TargetFound(e, alertGroup);
	}


	protected override void Die()
	{
		base.Die();

		// Behemoths skip Dismantle, so they keep their body and gibs.
		if (archetype != TsarrArchetypes.behemoth)
			Dismantle();

		if (hitByPlayer)
		{
			CheevoManager.IncrementStat(eStats.TSARR_TAKENDOWN);
		}
	}

	/// <summary>
	/// Sets all instantiated gib objects to be active.
	/// </summary>
	void Dismantle()
	{
		foreach (var rb in gibs)
		{
			if (!rb)
				continue;
			
			// The gibs are reparented to this object's parent so they outlive its destruction.
			rb.transform.parent = transform.parent;
			rb.gameObject.SetActive(true);
			rb.AddForce(Random.insideUnitSphere * 100);
			rb.AddTorque(Random.insideUnitSphere * 100);
		}

		// Destroy takes effect at the end of the frame. Detaching the sound object lets its audio
		// finish for 3 seconds after that.
		Destroy(gameObject);
		sound.transform.parent = null;
		Destroy(sound.gameObject, 3);
	}

	public void Boom()
	{
		sound.Play("Boom");
	}

	public void Slam()
	{
		sound.Play("Slam");
	}
	protected override void AddToTypeLists()
	{
		tsarri.Add(this);
	}

	protected override void RemoveFromTypeLists()
	{
		tsarri.Remove(this);
	}
}
