/*
 * Pushes the rigidbody upward harder the deeper it sits below waterLevel + 1, with random jitter.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody))]
public class Buoyancy :  SuperBehaviour 
{
	public float waterLevel;

	// Use this for initialization
	void Start()
	{
		rb.drag = 1f;
	}

	void FixedUpdate() 
	{
		if(transform.position.y < waterLevel + 1f && Time.timeScale > float.Epsilon)
		{
			// Only the 1 is scaled by the random factor. At one unit under waterLevel with factor
			// 1, the multiplier is -2, giving twice gravity upward.
			rb.AddForce(rb.mass * Physics.gravity * (transform.position.y - waterLevel - 1f * Random.Range (0.8f, 1.2f)));
		}
	}
}
