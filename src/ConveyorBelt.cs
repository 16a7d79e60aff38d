/*
 * Carries things that rest on this kinematic rigidbody along its forward axis, and pushes
 * character controllers that stay inside its trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ConveyorBelt : SuperBehaviour {
	public float speed=2f;

    void Start() {
        rb.isKinematic = true;
    }

    void FixedUpdate() {
        // Moves the body back one step, then uses MovePosition to go forward by the same step. Its
        // net position does not change, but the move still goes through the physics engine.
        rb.position -= transform.forward * speed * Time.fixedDeltaTime;
        rb.MovePosition(rb.position + transform.forward * speed * Time.fixedDeltaTime);
    }

	void OnTriggerStay (Collider hit) {
		CharacterController contro = hit.gameObject.GetComponent<CharacterController>();
		if(contro!=null) {
			// Character controllers are pushed at a fifth of the belt speed.
			contro.Move(transform.forward*speed*Time.deltaTime*0.2f);
		}
	}
}
