/*
 * On each activation, plays the Shoot sound and spawns a copy of dartPrefab at this trap's
 * position and facing; the new Dart launches itself in its Start.
 */
using UnityEngine;


[AddComponentMenu("Warden/Trap/Dart Trap")]
public class DartTrap : Trap
{
    public Dart dartPrefab;

    public override void Activate()
    {
        sound.Play("Shoot");
        // Instantiate an dart entity
        Instantiate(dartPrefab, transform.position, transform.rotation);
    }
}
