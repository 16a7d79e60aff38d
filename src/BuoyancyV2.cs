/*
 * Floats a rigidbody in BuoyancyZone triggers. Each physics step it stays under a zone's pivot, it
 * gets an upward impulse of 1.1 times gravity scaled by the step, and its drag is reset to 1. Drag
 * then decays back to 0 at one unit per second.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody))]
public class BuoyancyV2 :  SuperBehaviour
{
	void Start() 
	{
		rb.useGravity = true;
	}
	
	void Update() 
	{
		rb.drag = Mathf.MoveTowards(rb.drag, 0f, Time.deltaTime);
		rb.angularDrag = Mathf.MoveTowards(rb.angularDrag, 0f, Time.deltaTime);
	}
	
	void OnTriggerStay(Collider other) 
	{
		if(other.GetComponent<BuoyancyZone>())
		{
			if(other.transform.position.y > rb.worldCenterOfMass.y)
			{
				rb.AddForce(Physics.gravity * -1.1f * Time.deltaTime * rb.mass, ForceMode.Impulse);
				
				rb.drag = 1f;
				rb.angularDrag = 1f;
				
				// Splash effects are emitted on every step the body is submerged, not just on
				// entry.
				SolriVia.SparklerManager.Emit("WaterSplash", rb.worldCenterOfMass);
				SolriVia.SparklerManager.Emit("WaterRing", rb.worldCenterOfMass);
				
			}
		}
	}
}
