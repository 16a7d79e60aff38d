/*
 * Deactivates every direct child, turns numToSpawn distinct ones back on at random, then removes
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectChanceSpawnGroup : MonoBehaviour
{
	public int numToSpawn;
	List<Transform> children = new List<Transform>();

	void Start()
	{
		foreach (Transform t in transform)
		{
			children.Add(t);
			t.gameObject.SetActive(false);
		}

		numToSpawn = Mathf.Min(numToSpawn, children.Count);

		while (numToSpawn > 0)
		{
			int random;
			// Rerolls until an inactive child is drawn. The clamp above guarantees that one
			// exists.
			do
			{
				random = Random.Range(0, children.Count);
			}
			while (children[random].gameObject.activeSelf);

			children[random].gameObject.SetActive(true);
			numToSpawn--;
		}

		Destroy(this);
	}
}
