/*
 * Flies a speck from its spawn point to the player, aiming 1.1 units above the player's position,
 * or to trackToPos when that is set. It then holds on the target while its trail fades, and
 * destroys itself. Start picks a random heading and adds up to 0.1 of random speed, then one
 * coroutine runs three phases: a 0.2 second burst, a homing flight that lasts until the speck is
 * within 0.1 units, and a one-second hold.
 */
using SolriVia;
using UnityEngine;
using System.Collections;

/// <summary>A fairy-like ball that attempts to lock onto the player when it's spawned</summary>
public class CollectibleSpeckScript : SuperBehaviour {

	TrailRenderer trail;
	[Tooltip("(Optional) The transform you want this speck to track towards. Leave blank to use player instance")]
	public Transform trackToPos;
	[Range(0.1f,20f)]
	public float moveSpeed = 2f;
	[Range(0.1f,20f)]
	public float turnSpeed = 2f;

	static Vector3 offsetPlayer { get { return Player.instance.pos + (Vector3.up * 1.1f); } }
	Vector3 target { get { return trackToPos ? trackToPos.position : offsetPlayer; } }

	void Start ()
	{
		trail = GetComponentInChildren<TrailRenderer>();
		fwd = Random.onUnitSphere;

		moveSpeed += Random.Range(-0.1f,0.1f);

		StartCoroutine(Fly());
	}

	IEnumerator Fly ()
	{
		// Burst away
		float t = 0;
		while (t < 0.2f)
		{
			t += Time.deltaTime;
			
			fwd = Vector3.RotateTowards(fwd, target - pos, Time.deltaTime * turnSpeed, 0);
			pos += fwd * Time.deltaTime * moveSpeed;

			yield return null;
		}

		// Fly at speed towards the player
		while (Vector3.Distance(target, pos) > 0.1f)
		{

			fwd = Vector3.RotateTowards(fwd, target - pos, Time.deltaTime * turnSpeed, 0);
			pos += fwd * Time.deltaTime * moveSpeed;
			// Speed grows by 0.1 and turn rate by 2 every second, so a speck that keeps circling
			// its target turns tighter until it can close in.
			moveSpeed += Time.deltaTime * 0.1f;
			turnSpeed += Time.deltaTime * 2f;

			yield return null;
		}

		// Shrink
		t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime;

			if (trail)
			{
				trail.time -= Time.deltaTime;
			}

			pos = target;

			yield return null;
		}

		Destroy(gameObject);
	}
}
