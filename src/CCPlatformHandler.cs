using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(Collider))]
public class CCPlatformHandler : SuperBehaviour
{
	public bool downOnly;

	Vector3 deltaVel, oldPos;

	void Reset()
	{
		rb.isKinematic = true;
		col.isTrigger = true;
	}

	void Start()
	{
		oldPos = pos;
	}

	void FixedUpdate()
	{
		// This physics step's movement, which is applied to any controller standing inside the trigger.
		deltaVel = pos - oldPos;
		oldPos = pos;
	}

	void OnTriggerStay(Collider hit)
	{
		// With downOnly set, the platform carries riders only while it moves down.
		if (downOnly && deltaVel.y >= 0) return;

		CharacterController cc = hit.gameObject.GetComponent<CharacterController>();

		if(cc)
		{
			// The small push down keeps the controller grounded while it rides.
			cc.Move(deltaVel + Vector3.down * 0.0001f);
		}
	}
}
