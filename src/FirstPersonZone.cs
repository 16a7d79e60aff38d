using SolriVia;
using UnityEngine;

/// <summary>A collider zone that makes the camera go into firstperson while the player is within it (with a drag behaviour for smoother correction out)</summary>
public class FirstPersonZone : SuperBehaviour {

	/// <summary>
	/// Refreshed to 0.6 s on every stay frame; first person ends 0.6 s after the player's last
	/// contact.
	/// </summary>
	float collisionTimer;
	bool on;

	void Update ()
	{
		if (on)
		{
			if (collisionTimer > 0)
			{
				collisionTimer -= Time.deltaTime;
			}
			else
			{
				CamRig.EndFirstperson();
				on = false;
			}
		}
	}

	void OnTriggerStay (Collider other)
	{
		if (other.gameObject == Player.instance.gameObject)
		{
			CamRig.BeginFirstperson(false);
			on = true;
			collisionTimer = 0.6f;
		}
	}
}
