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
		// The change in squared speed since the last physics step.
		accel = (rb.velocity.sqrMagnitude - oldVel.sqrMagnitude);

		if(rb.isKinematic == false){
			// While the squared speed grows by between 1 and 100 in a step, the horizontal velocity
			// is multiplied by 1.1.
			if(accel > 1 && accel < 100){
				vel = rb.velocity; 
				vel.x *= 1.1f;
				vel.z *= 1.1f;
				rb.velocity = vel;
			}
		}
		oldVel = rb.velocity;
	}

	void OnCollisionEnter (Collision other){
		// Only a released trap that was moving into this step hurts what it meets.
		if (rb.isKinematic || oldVel == Vector3.zero) return;
		SendHurt(other.transform, damage, damageType, other.contacts[0].point - pos, false); 
	}

}
