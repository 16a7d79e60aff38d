/*
 * Keeps its object active with chanceToSpawn percent probability, deactivates it otherwise, then
 * removes itself.
 */
using UnityEngine;

public class ObjectChanceSpawn : MonoBehaviour
{
	[Range(0, 100)]
	public float chanceToSpawn;

	void Start()
	{
		if (Random.Range(0, 100) < chanceToSpawn)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}

		Destroy(this);
	}
}
