/*
 * Squashes and stretches the inherited scale over one second using two curves as multipliers of
 * the resting scale, then restores that scale exactly.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Warden/Trap/Bouncy Scale")]
public class BouncyTrap : Trap
{
	public AnimationCurve xzBounce;
	public AnimationCurve yBounce;

	public override void Activate ()
	{
		base.Activate ();
		StartCoroutine (Bounce ());
	}

	IEnumerator Bounce ()
	{
		float t = 0;
		Vector3 rootScale = scale;

		while (t < 1) {
			// The curves are sampled from 0 up to about 1 second, so their useful range is 0 to 1.
			t += Time.deltaTime;
            Vector3 bounceScale;
            bounceScale.x = rootScale.x * xzBounce.Evaluate(t);
            bounceScale.z = rootScale.z * xzBounce.Evaluate(t);
            bounceScale.y = rootScale.y * yBounce.Evaluate(t);
			scale = bounceScale;
			yield return null;
		}

		scale = rootScale;
	}
}
