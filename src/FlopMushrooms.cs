using UnityEngine;
using SolriVia;

/// <summary>
/// FlopMushrooms gives the mushroom a random rotation and destroys it after its life once something enters its trigger.
/// </summary>
public class FlopMushrooms : SuperBehaviour
{
	public float life, liftStrength, rotationAmount;
	
//	INITIALIZATION
	void Start ()
	{
		// Random yaw within ±rotationAmount degrees.
		transform.Rotate(Vector3.up * Random.Range(-rotationAmount, rotationAmount));
	}

	void OnTriggerEnter()
	{
		Debug.LogWarning("Morgan - I don't like the FlopMushroom code, if you see this remind me to replace it.");
		// The trigger is disabled so only the first entry schedules destruction.
		col.enabled = false;
		
		Destroy(gameObject, life);
	}
}
