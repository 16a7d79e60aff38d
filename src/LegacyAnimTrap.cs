/*
 * Plays the Animation component's default clip on activation and stops it on deactivation.
 */
using UnityEngine;


[AddComponentMenu("Warden/Trap/Play Legacy Animation")]
public class LegacyAnimTrap : Trap
{
    public override void Activate()
    {
        GetComponent<Animation>().Play();
    }

    public override void Deactivate()
    {
        GetComponent<Animation>().Stop();
    }
}
