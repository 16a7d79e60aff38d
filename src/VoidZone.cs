/*
 * Sends the player to a void-out or death animation, and can break destructible props. Triggers
 * and collisions both go through the same Hit handler.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Collider))]
public class VoidZone : SuperBehaviour {
    public enum VoidAnim { Collapse, HITGROUNDDEAD, Consume, WaterSurfaceTension, DeathFall }
    [FormerlySerializedAs("deathType")]
    public VoidAnim voidAnim;
    [Tooltip("Use with caution, the player should only be killed through combat. This is only here for when a puzzle needs to be reset.")]
    public bool killPlayer;

    public bool breakDestructibles;
    
    void OnTriggerEnter(Collider other) {
        Hit(other.gameObject);
    }

    void OnCollisionEnter(Collision other) {
        Hit(other.gameObject);
    }

    void Hit(GameObject other) {
        // Player contacts in the first second after level load are ignored.
        if(other.tag == "Player" && Time.timeSinceLevelLoad > 1) {
            // The enum name becomes the animation string, so DeathFall passes "DeathFall".
            if (killPlayer)
                Player.instance.Die(voidAnim.ToString());
            else
                Player.instance.VoidOut(voidAnim.ToString());
        }

        if (breakDestructibles && other.tag == "Entities/Breakable") {
            DestructibleProp d = other.GetComponent<DestructibleProp>();
            if (d) {
                // int.MaxValue damage makes sure any destructible's health is exhausted in one
                // hit.
                d.Hurt(int.MaxValue, DamageTypes.magical, Vector3.zero, false);
            }
        }
    }
}
