/*
 * Cuts a plant when a sway collider or a grass-hazard collider enters its trigger. It shows the
 * cut pieces, plays a sound, and flings each loose piece with random force before destroying it
 * 1.5 seconds later. It may spawn a droppable, then disables its collider and removes itself, so
 * the cut happens only once.
 */
using SolriVia;
using UnityEngine;

public class Cuttable : WardenBehaviour
{
	public GameObject cutBase, cutFlop, cutFull;
	public GameObject[] droppables;
	[Range(0,0.5f)] public float dropSomethingChance = 0.5f;
	
//	ON CUT
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.layer == (int)Layers.SwayCollider || other.gameObject.layer == (int)Layers.HazardMask_Grass)
		{
			cutBase.SetActive(true);
			cutFlop.SetActive(true);
			
			uGUI.guiSounds.Play("GrassCut");
			
			Rigidbody[] flops = cutFlop.GetComponentsInChildren<Rigidbody>();

			foreach(Rigidbody flop in flops)
			{
				flop.AddForce(Random.insideUnitSphere * 50 + Vector3.up * 250);
				flop.AddTorque(Random.insideUnitSphere * 100);
				Destroy(flop.gameObject, 1.5f);
			}

			// An empty array skips the roll. With the default chance of 0.5, a roll of 0.3 spawns
			// one random droppable one unit along the plant's up axis.
			if (droppables.Length > 0 && Random.Range(0f, 1f) <= dropSomethingChance)
			{
				Instantiate(droppables[Random.Range(0, droppables.Length)], transform.position + transform.up, Quaternion.identity);
			}
				
			
			col.enabled = false;
			
			// Hide the full mushroom
			if (cutFull != null)
			{
				Destroy(cutFull.GetComponent<Renderer>());
			}
			
			Destroy(this);
		}
	}
}
