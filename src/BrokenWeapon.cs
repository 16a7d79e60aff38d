/*
 * On start, each child rigidbody gets a random push plus an upward kick and a random spin, which
 * scatters the pieces.
 */
using UnityEngine;

public class BrokenWeapon : MonoBehaviour {

	void Start () {

        foreach (var rb in GetComponentsInChildren<Rigidbody>()) {
            rb.AddForce(Random.insideUnitSphere * 200 + Vector3.up * 200);
            rb.AddTorque(Random.insideUnitSphere * 200);
        }

	}
	
}
