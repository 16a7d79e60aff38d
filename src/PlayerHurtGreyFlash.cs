using UnityEngine;
using System.Collections;

/// <summary>
/// Hurt feedback that briefly drives the greyscale effect's intensity along greyscaleCurve.
/// </summary>
public class PlayerHurtGreyFlash : MonoBehaviour 
{
	static PlayerHurtGreyFlash instance;
	[Tooltip ("Controls the fade in and out of the effect")]
	public AnimationCurve greyscaleCurve;
	UnityStandardAssets.ImageEffects.Grayscale greyscale;

	void Start () 
	{
		instance = this;
		greyscale = GetComponent<UnityStandardAssets.ImageEffects.Grayscale>();
	}
	
	/// <summary>
	/// Goes through the static instance, so a PlayerHurtGreyFlash must have run Start before this
	/// is called.
	/// </summary>
	public static void Flash()
	{
		instance.StartCoroutine(instance.DoFlash());
	}
	
	IEnumerator DoFlash()
	{
		// The curve is read backwards, from 1.1 down to 0, so the flash ends on the curve's value
		// at time 0.
		float t = 1.1f;//Hack added to allow include curve overshoot above 1 time (if set higher than one)
		while(t > 0)
		{
			t -= Time.deltaTime;
			greyscale.intensity = greyscaleCurve.Evaluate(t);
			yield return null;	
		}
	}
}
