using UnityEngine;

[AddComponentMenu("Warden/Trap/Physics Trap")] 
[RequireComponent(typeof(Rigidbody))]
public class PhysicsTrap : Trap {

	/// <summary>
	/// Damage and damage type are private with no setter, so every PhysicsTrap hits with smash for
	/// 15.
	/// </summary>
	DamageTypes damageType = DamageTypes.smash; 
	int damage = 15;

	Vector3 oldVel, vel;
	float accel;

	/// <summary>
	/// Releases the kinematic body so it falls or swings under physics, and wakes it in case it is
	/// asleep.
	/// </summary>
	public override void Activate ()
	{
		rb.isKinematic = false;
		rb.WakeUp();
	}

	void FixedUpdate(){
		// oldVel is never assigned, so this compares against zero and accel is simply the squared
		// speed.
		accel = (rb.velocity.sqrMagnitude - oldVel.sqrMagnitude);

		if(rb.isKinematic == false){
			// Between squared speeds of 1 and 100, the horizontal velocity is multiplied by 1.1
			// each physics step.
			if(accel > 1 && accel < 100){
				vel = rb.velocity; 
				vel.x *= 1.1f;
				vel.z *= 1.1f;
				rb.velocity = vel;
			}
		}
	}

	void OnCollisionEnter (Collision other){
		SendHurt(other.transform, damage, damageType, other.contacts[0].point - pos, false); 
	}

}
