/*
 * Adds up the distance this object moves each frame and drops a footprint prefab each time the
 * total passes 2 units. Prints land on alternating sides, face the object's forward direction and
 * go under a "Footprints" object that this component creates at Start.
 */
using SolriVia;
using UnityEngine;

/// <summary>A script designed to attach to knights or other entities to make material footprints as they walk</summary>
public class Footprinter : SuperBehaviour
{
	public GameObject footprintPrefab;
	float threshold = 2f;

	Transform footprints;
	Vector3 oldPos;
	float dist;
	bool left;

	void Start ()
	{
		footprints = new GameObject("Footprints").transform;
	}

	void Update ()
	{
		dist += (oldPos - pos).magnitude;
		if (dist > threshold)
		{
			CreateFootprint();
			dist = 0f;
		}
		oldPos = transform.position;
	}

	void CreateFootprint ()
	{
		// Casts straight down from 0.15 units to either side. The side flips only when the ray
		// hits, so after a miss the next print tries the same foot, while the distance count still
		// resets.
		if (Physics.Raycast(pos + (transform.right * (left ? 0.15f : -0.15f)), Vector3.down, out hit))
		{
			left = !left;
			GameObject fp = Instantiate(footprintPrefab, hit.point, Quaternion.identity) as GameObject;
			fp.transform.LookAt(fp.transform.position + fwd);
			fp.transform.Translate(Vector3.up * 0.1f);
			fp.transform.parent = footprints;
		}
	}
}
