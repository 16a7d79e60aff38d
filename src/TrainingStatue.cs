/*
 * A statue enemy that stays dormant until Ignite lights it, swapping its Unlit and Lit children
 * and fading the blend renderers' _DRange up. While lit and alive it turns toward its target or
 * searches for one. With shieldTutorial set, it drops its shield only while the player targets it.
 * It takes damage only after being ignited as combatable, each hit counting as 1. On death it
 * fades _DRange down, stops the Animator and frees the shatter shards with an explosion.
 */
using UnityEngine;
using SolriVia;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine.Serialization;

public class TrainingStatue : EnemyScript {
	
//	GLOBAL VARIABLES
	public GameObject shatterParent;
	public bool facePlayer;
	public bool startLit;

	[Header("Training Statue Parameters")]
	[FormerlySerializedAs("turnSpeed")] public float defaultTurnSpeed = 1.0f;
	[Tooltip("Flag if you want to be able to engage this statue in combat")]
	public bool combatable;

	[FormerlySerializedAs("onlyHurtWhenTargeted")] public bool shieldTutorial;
	public GameObject energyShield;

	private bool lit;
	private bool blending;

	private float turningSpeed;
	
	public Renderer[] blendRenderers;
 
	private Transform unlitObject, litObject;

//	INITIALIZATION
	protected override void Start ()
	{
		base.Start();
		rootMotion = true;
		
		if(shatterParent != null)
		{
			// The shards are held kinematic so the statue keeps its shape until Die releases them.
			Rigidbody[] shards = shatterParent.GetComponentsInChildren<Rigidbody>();
			foreach(Rigidbody shard in shards)
			{
				shard.isKinematic = true;
			}
		}

		turningSpeed = defaultTurnSpeed;
		
		try
		{
			unlitObject = transform.FindChild("Unlit");
			litObject = transform.FindChild("Lit");
		}
		catch
		{
			Debug.LogError("FireStatue failed to setup correctly. Check the Lit and Unlit objects.", this);
		}

		// targetable stays false until Ignite runs on a combatable statue.
		targetable = false;
		
		if (startLit)
		{
			Ignite();
		}
		else
		{
			unlitObject.gameObject.SetActive(true);
			litObject.gameObject.SetActive(false);
		}
	}
	
//	UPDATE
	protected override void Update()
	{
		// An unlit statue skips base.Update entirely, so no base behaviour runs before ignition.
		if (lit)
		{
			// Only run lit code if awake
			if (!isDead)
			{
				anim.SetFloat("Lit", Mathf.MoveTowards(anim.GetFloat("Lit"), 1f, Time.deltaTime));
				
				if (target)
				{
					if (facePlayer)
					{ 
						// The Lerp fraction is Time.deltaTime times the turning speed. At 60 fps
						// with speed 1, each frame closes about a sixtieth of the gap, and three
						// times that while the shield is up.
						fwd = Vector3.Lerp(fwd, FlatVectorToTarget(), Time.deltaTime * turningSpeed);
					}		
				}
				else
				{
					SearchForTarget();
				}

				if (shieldTutorial) {
					if (Player.instance.isTargeting && Player.instance.target == this) {
						energyShield.SetActive(false);
						gameObject.layer = (int)Layers.Attackable;
						
						anim.SetBool("ShieldRaised", false);
						
						turningSpeed = defaultTurnSpeed;
					}
					else {
						energyShield.SetActive(true);
						gameObject.layer = 0;

						anim.SetBool("ShieldRaised", true);

						turningSpeed = defaultTurnSpeed * 3;
					}
				}
			}

			base.Update();
		}
	}

	public override bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		if (targetable)
		{
			// Whatever damage is passed in, each hit counts as 1.
			return base.Hurt(1, type, dir);
		}

		return false;
	}

	protected override void Die()
	{
		base.Die();
		
		litObject.gameObject.SetActive(false);
		
		StartCoroutine(BlendDown());
		
		anim.enabled = false;
		
		if(shatterParent != null)
		{
			Rigidbody[] shards = shatterParent.GetComponentsInChildren<Rigidbody>();
			foreach(Rigidbody shard in shards)
			{
				shard.transform.parent = null;
				shard.isKinematic = false;
				// Each shard is pushed with force 120 from a point one world unit behind the
				// statue, with a radius of 12.
				shard.AddExplosionForce(120.0f, pos + Vector3.back, 12.0f);
			}
		}

		// The statue must carry a NavMeshObstacle; disabling it frees the navmesh where the statue
		// stood.
		GetComponent<NavMeshObstacle>().enabled = false;
	}
	
	public void Ignite ()
	{
		lit = true;
		
		// A statue that starts lit snaps _DRange to 1 and jumps to IDLE_ON. Clearing startLit
		// makes any later Ignite blend instead.
		if (startLit)
		{
			foreach (var r in blendRenderers)
			{
				r.material.SetFloat("_DRange", 1);
			}
			
			anim.CrossFade("IDLE_ON", 0.1f);
			
			startLit = false;
		}
		else
		{
			StartCoroutine(BlendUp());
		}
		
		unlitObject.gameObject.SetActive(false);
		
		litObject.gameObject.SetActive(true);

		if(combatable)
		{
			targetable = true;
		}
	}
	
	IEnumerator BlendUp ()
	{
		// BlendUp and BlendDown share this flag, so whichever coroutine ends sets it false for
		// both.
		blending = true;
		
		while (blending)
		{
			if (debugThis) Debug.Log("Blending Up");
			
			foreach (var r in blendRenderers)
			{
				// Each frame closes 10 times deltaTime of the gap, about a sixth at 60 fps. The
				// loop stops once any renderer reaches 0.99.
				r.material.SetFloat("_DRange", Mathf.Lerp(r.material.GetFloat("_DRange"), 1, Time.deltaTime * 10));
				
				if (r.material.GetFloat("_DRange") >= 0.99f)
				{
					blending = false;
				}
			}
			
			yield return null;
		}
	}
	
	IEnumerator BlendDown ()
	{
		blending = true;
		
		while (blending)
		{
			if (debugThis) Debug.Log("Blending Down");
			foreach (var r in blendRenderers)
			{
				// Lerping toward -0.5 lets values actually cross 0, so the loop ends once any
				// renderer reaches it.
				r.material.SetFloat("_DRange", Mathf.Lerp(r.material.GetFloat("_DRange"), -0.5f, Time.deltaTime));
				
				if (r.material.GetFloat("_DRange") <= 0f)
				{
					blending = false;
				}
			}
			
			yield return null;
		}
	}

	protected override void AddToTypeLists()
	{
	}

	protected override void RemoveFromTypeLists()
	{
	}
}
