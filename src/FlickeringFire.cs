/*
 * Drifts a light's range, intensity and shadow strength toward random targets at one unit per
 * second each. Once a value reaches its target, a new target is picked and scaled by the
 * multiplier and by AmbientLightController.ambientAlpha. At most one target is renewed per frame,
 * and range is checked first.
 */
using System;
using UnityEngine;

/// <summary>
/// FlickeringFire controls the flickering of the fire light
/// </summary>
[RequireComponent(typeof(Light))]
public class FlickeringFire : MonoBehaviour
{

	public Light myLight;
	
	[Range(0, 100)] public float minRange = 7, maxRange = 10;
	[Range(0, 100)] public float minIntensity = 0.5f, maxIntensity = 0.9f;	
	[Range(0, 100)] public float minShadow = 0.5f, maxShadow = 1.0f;
	
	private float targetRange, targetIntensity, targetShadow;

	private float multiplier = 1f;
	
//	INITIALIZATION
	void Start()
	{
		myLight = GetComponent<Light>();
		
		// Starting targets skip the multiplier and ambient scale. targetShadow starts at 0, so
		// shadow strength first drifts toward zero.
		targetRange = UnityEngine.Random.Range(minRange, maxRange);
		targetIntensity = UnityEngine.Random.Range(minIntensity, maxIntensity);
	}

	
//	UPDATE
	void Update()
	{
		myLight.range = Mathf.MoveTowards(myLight.range, targetRange, Time.deltaTime);
		myLight.intensity = Mathf.MoveTowards(myLight.intensity, targetIntensity, Time.deltaTime);
		myLight.shadowStrength = Mathf.MoveTowards(myLight.shadowStrength, targetShadow, Time.deltaTime);
		
		// While range sits on its target it takes this branch; the next frame range moves away
		// again, and intensity or shadow can then be renewed.
		if (myLight.range == targetRange)
		{
			targetRange = UnityEngine.Random.Range(minRange, maxRange) * multiplier * AmbientLightController.ambientAlpha;
		}
		else if (myLight.intensity == targetIntensity)
		{
			targetIntensity = UnityEngine.Random.Range(minIntensity, maxIntensity) * multiplier * AmbientLightController.ambientAlpha;
		}
		else if (myLight.shadowStrength == targetShadow)
		{
			targetShadow = UnityEngine.Random.Range(minShadow, maxShadow) * multiplier * AmbientLightController.ambientAlpha;
		}
	}

	/// <summary>
	/// A new multiplier only takes effect as each value picks its next target.
	/// </summary>
	public void SetMultiplier (float value)
	{
		multiplier = value;
	}
}
