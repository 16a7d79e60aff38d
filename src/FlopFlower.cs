using UnityEngine;
using SolriVia;

/// <summary>
/// FlopFlower script works in tandem with the cutable flower script.
/// </summary>
public class FlopFlower : SuperBehaviour
{
	public float life, liftStrength;
	
//	INITIALIZATION
	void Start ()
	{
		// Give the object a random twist and throw it in the air
		rb.AddForce(Vector3.up * liftStrength + Random.insideUnitSphere * liftStrength);
		// Force and torque both scale with liftStrength.
		rb.AddTorque(Random.onUnitSphere * liftStrength);
		
		// Destroy it after its life is over
		Destroy(gameObject, life);
	}
}
