/*
 * Tracks whether a torch is lit. Light sparks, plays a sound and activates trapsOnLight, while
 * Extinguish, also run at Start, deactivates them.
 */
using UnityEngine;
using SolriVia;

public class Torch : WardenBehaviour
{
	public Trap[] trapsOnLight;
	public bool raised;

	public bool lit { get; private set; }

	void Start()
	{
		Extinguish();
	}

	public void Light()
	{
		lit = true;

		SparklerManager.Emit("HitSpark", transform.position, transform.up);

		if (sound)
			sound.Play("Ignite");

		foreach (Trap t in trapsOnLight)
			t.Activate();
	}

	public void Extinguish()
	{
		lit = false;

		foreach (Trap t in trapsOnLight)
			t.Deactivate();
	}
}
