using UnityEngine;

/// <summary>
/// Something the player picks up (tagged Entities/Holdable), carries in a hand, drops or throws.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Holdable : MonoBehaviour
{
	[Tooltip("Set by the spawner that made this, to tell what it is")]
	public int specialID;

	/// <summary>Held in the hand at the offset: the body stops simulating and its colliders stop colliding.</summary>
	public void Pickup(Transform hand, Vector3 offset)
	{
		SetHeld(true);
		transform.SetParent(hand);
		transform.position = hand.position + offset;
	}

	public void Drop()
	{
		transform.SetParent(null);
		SetHeld(false);
	}

	/// <summary>Dropped with a push of the force.</summary>
	public void Throw(Vector3 force)
	{
		Drop();
		GetComponent<Rigidbody>().AddForce(force);
	}

	void SetHeld(bool held)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		body.isKinematic = held;
		body.useGravity = !held;
		foreach (Collider collider in GetComponents<Collider>())
			if (!collider.isTrigger)
				collider.enabled = !held;
	}
}
