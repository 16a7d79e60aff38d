/*
 * Drives a small wandering creature with a three-state machine on its NavMeshAgent. Idle waits a
 * random 1 to 6 seconds, loiter runs to a random nearby point, and flee runs away from the player.
 * Each Update dispatches on the current state, then feeds the agent's speed to the Animator. Start
 * randomizes scale and texture, so textures must not be empty.
 */
using UnityEngine;
using SolriVia;

/// <summary>
/// Shmot script is the Unity component containing the basic shmot behaviour: idling, loitering and fleeing from the player.
/// Requires a NavMeshAgent, a renderer material and an Animator.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class ShmotScript : SuperBehaviour
{
	public Texture[] textures;
	
	//	Implementation
	private State state;
	private float runSpeed = 11, fleeSpeed = 15, minLoiterDelay = 1, maxLoiterDelay = 6;
	private float loiterTimer;

	enum State
	{
		idle = 10,
		loiter = 20,
		flee = 30,
	}

	//	Properties
	private float speed { get { return nav.speed; } set { nav.speed = value; } }
	private Vector3 dest { get { return nav.destination; } set { nav.SetDestination(value); } }

	// Use this for initialization
	void Start ()
	{
		if (!nav)
		{
			Debug.LogError("No NavMeshAgent attached to Shmot " + name);
			Debug.Break();
		}
		
		transform.localScale = Vector3.one * Random.Range(0.5f, 1f);
		mat.mainTexture = textures[Random.Range(0, textures.Length)];
		IdleInit();
	}

	// Update is called once per frame
	void Update ()
	{
		switch (state)
		{
			case State.idle:
				IdleUpdate();
				break;
			
			case State.loiter:
				LoiterUpdate();
				break;
			
			case State.flee:
				FleeUpdate();
				break;
		}
		
		anim.SetFloat("Speed", nav.velocity.magnitude);
	}

	void IdleInit()
	{
		state = State.idle;
		loiterTimer = Random.Range(minLoiterDelay, maxLoiterDelay);
		dest = transform.position;
	}
	
	void IdleUpdate()
	{
		if (DistanceToPlayer() < 5)
		{
			FleeInit();
		}
		
		if (loiterTimer <= 0)
		{
			LoiterInit();
		}
		else
		{
			loiterTimer -= Time.deltaTime;
		}
	}

	void LoiterInit()
	{
		state = State.loiter;
		
		// The random offset reaches up to 15 units in any direction, including vertically, and
		// SetDestination resolves it onto the navmesh path.
		dest = transform.position + Random.insideUnitSphere * 15;

		speed = runSpeed;
	}
	
	void LoiterUpdate()
	{
		if (DistanceToPlayer() < 5)
		{
			FleeInit();
		}

		// The pathPending check keeps a freshly requested path, whose remaining distance is not
		// yet computed, from ending loitering at once.
		if (!nav.pathPending && nav.remainingDistance < 1)
		{
			IdleInit();
		}
	}

	void FleeInit()
	{
		state = State.flee;
		
		// The player's offset is mirrored and doubled. With the player 3 units east, the shmot
		// heads about 6 units west, plus up to 5 units of jitter.
		dest = transform.position + (transform.position - Player.instance.transform.position) * 2 + Random.insideUnitSphere * 5;

		speed = fleeSpeed;
	}
	
	void FleeUpdate()
	{
		if (DistanceToPlayer() > 10)
		{
			IdleInit();
		}

		if (!nav.pathPending && nav.remainingDistance < 1)
		{
			IdleInit();
		}
	}

	float DistanceToPlayer()
	{
		// With no player, the distance is float.MaxValue. Idle and loiter then never flee, and
		// fleeing returns to idle.
		return Player.instance ? Vector3.Distance(transform.position, Player.instance.transform.position) : float.MaxValue;
	}
}
