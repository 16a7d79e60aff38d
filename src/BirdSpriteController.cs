using SolriVia;
using UnityEngine;

/// <summary>
/// BirdSpriteController turns on the animator after a random delay between 0 and 1 seconds. Destroys self after.
/// </summary>
public class BirdSpriteController : SuperBehaviour
{
	private float timer;

	void Start()
	{
		timer = Random.Range(0, 1f);
	}

	void Update()
	{
		// Start picks a delay in [0, 1] seconds; the component removes only itself once the
		// animator is on.
		if (timer < 0)
		{
			anim.enabled = true;
			Destroy(this);
		}
		
		else
		{
			timer -= Time.deltaTime;
		}
	}
}
