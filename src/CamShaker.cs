/*
 * Shakes the camera rig for the set duration and intensity on activation, and optionally on
 * deactivation as well.
 */
using UnityEngine;

[AddComponentMenu("Warden/Trap/Cam Shaker")]
public class CamShaker : Trap
{
    public bool shakeOnDeactivate;

    [Range(0.1f, 30f)]
    public float duration = 2f;
    [Range(0f, 1f)]
    public float intensity = 1f;

    public override void Activate()
    {
        // Activate shakes every time; Deactivate shakes only when shakeOnDeactivate is raised.
        CamRig.Shake(duration, intensity);
    }

    public override void Deactivate()
    {
        if (shakeOnDeactivate)
        {
            CamRig.Shake(duration, intensity);
        }
    }
}
