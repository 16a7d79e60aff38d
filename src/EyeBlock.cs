using UnityEngine;

/// <summary>
/// The EyeBlock is a major roadblock to the player. There's only one way to beat it!
/// </summary>
public class EyeBlock : EnemyScript {
	[Tooltip("True = loop, will go from last waypoint to first, false = ping pong, will reverse waypoint order at end.")]
	public bool loop;
	private NaturalWeapon spikes;
	[Header("Eyeblock Parameters")]
	public float speed = 2f;

	private Vector3 oldPos;
	private Vector3 deltaPos;
	private float speedBoost;
	private float deltaMag;
	private bool decrement;
	private int waitTimer;
	private AudioSource scrapeSource;

	protected override void Start() {
		spikes = GetComponentInChildren<NaturalWeapon>();
		spikes.Init(this);
		spikes.Enable();
		scrapeSource = GameObject.Find("Scrape").GetComponent<AudioSource>();

		// HP is set to int.MaxValue before base.Start; this override of Hurt never reduces it, so
		// it cannot be worn down by damage.
		stats.hp = int.MaxValue;
		base.Start();
		if (navInfo.waypoints.Count <= 0) { Debug.LogWarning("This EyeBlock has no waypoints! Please add waypointSets under NavInfo. A moving EyeBlock is a happy EyeBlock.", this); }
	}

	// NOTE: Overrides Update without calling into the base state handling
	protected override void Update() {
		// speedBoost grows by speed each second and resets to zero at every waypoint and hit, so
		// each leg starts slow and accelerates. With speed 2, it moves at 2 units/s after one
		// second and 4 after two.
		speedBoost += speed * Time.deltaTime;
		oldPos = transform.position;

		// Move towards target pos
		if (waitTimer <= 0) { transform.position = Vector3.MoveTowards(transform.position, navInfo.activeWaypoint.transform.position, Time.deltaTime * speedBoost); }
		else { waitTimer--; }
		// Arrival is tested on squared distance, so 0.01 means within 0.1 units.
		if ((transform.position - navInfo.activeWaypoint.transform.position).sqrMagnitude < 0.01f) { WaypointReached(); }


		// Roll the cube as you move
		if (waitTimer <= 0) { transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(deltaPos.z * 60, 0f, -deltaPos.x * 60), Time.deltaTime * 10f); }

		// Roll the cube as you move
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(deltaPos.z * 60, 0f, -deltaPos.x * 60), Time.deltaTime * 100f);
		// deltaPos points from the new position back to the old one, and it is computed after
		// rotating, so the roll uses last frame's movement.
		deltaPos = oldPos - transform.position;
		deltaMag = deltaPos.magnitude;
		// Volume follows distance moved per frame; a 0.05 unit step gives 0.5, and a step of 0.1
		// or more reaches full volume.
		scrapeSource.volume = deltaMag * 10;
	}
	private void WaypointReached() {
		// Smokes
		SolriVia.SparklerManager.Emit("DustPuff", transform.position + transform.forward + (transform.right), 15);
		SolriVia.SparklerManager.Emit("DustPuff", transform.position - transform.forward - (transform.right), 15);
		SolriVia.SparklerManager.Emit("DustPuff", transform.position + transform.forward - (transform.right), 15);
		SolriVia.SparklerManager.Emit("DustPuff", transform.position - transform.forward + (transform.right), 15);
		target = Player.instance;
		if (DistanceToTarget() < 50) { CamRig.Shake(0.2f, 1f); }
		sound.Play( "WallSlam");
		speedBoost = 0;

		// The index is stepped before the bounds check, so it may be briefly out of range and is
		// pulled back in below.
		if (decrement) { navInfo.activeWaypointIndex -= 1; }
		else { navInfo.activeWaypointIndex += 1; }

		if (navInfo.activeWaypointIndex >= navInfo.waypoints.Count) {
			// Eyeblock has reached the end of its waypoint list, and is not a looper so must do a ping pong
			if (!loop) {
				decrement = !decrement;
				// Ping-pong steps back two from Count, past the last waypoint it stands on, to the one
				// before it.
				navInfo.activeWaypointIndex = Mathf.Max(navInfo.activeWaypointIndex - 2, 0);
			}
			// Or it is a looper, so return to start
			else { navInfo.activeWaypointIndex = 0; }
		}
		else if (navInfo.activeWaypointIndex < 0) {
			// Eyeblock has reached the end of its waypoint list, and is not a looper so must do a ping pong
			if (!loop) {
				decrement = !decrement;
				navInfo.activeWaypointIndex = Mathf.Min(navInfo.activeWaypointIndex + 2, navInfo.waypoints.Count - 1);
			}
			// Or it is a looper, so return to start
			else { navInfo.activeWaypointIndex = navInfo.waypoints.Count - 1; }
		}

		// The wait counts frames, not seconds, so the pause length depends on frame rate.
		waitTimer = 60;
	}

	public override bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
		sound.Play("HurtScream");

		target = Player.instance;
		if (DistanceToTarget() < 50) { CamRig.Shake(0.3f, 1f); }
		speedBoost = 0;
		// A hit flips the direction of travel and steps the index with no bounds check, so the
		// index can fall outside the list until WaypointReached corrects it.
		decrement = !decrement;

		if (decrement) { navInfo.activeWaypointIndex--; }
		else { navInfo.activeWaypointIndex++; }
		return true;
	}

	#region Private functions
	/// <summary>
	/// Empty on purpose: EyeBlocks join no type list.
	/// </summary>
	protected override void AddToTypeLists() { }

	protected override void RemoveFromTypeLists() { }
	#endregion
}
