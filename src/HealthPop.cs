using UnityEngine;
using SolriVia;

public class HealthPop : Collectable {

	void Start () {
        transform.Rotate(Vector3.up * Random.Range(0, 360)); // for aesthetic variation
        StartCoroutine(CullSoapbox(20));
    }

    // If the player is full of health, wobble and play a deny sound.  
    // Else, restore health to player and destroy health pickup.
    public override void Collect () {

        // A full-health player leaves the pop in place, so it can be collected later.
        if (Player.isFullHp) {
            iTween.PunchPosition(gameObject, base.up * 3, 1);
            uGUI.guiSounds.Play("PopDeny");

        } else {
            SparklerManager.Emit("HealthCollectSpeck", pos);
            SparklerManager.Emit("HealthCollect", Player.instance.pos);
            uGUI.guiSounds.Play("PopCollect");

            // Increase the player's health a little
            Player.instance.RestoreHealthPip();

            // Disabling the collider prevents a second restore before destruction. The object is
            // destroyed at 0.5 seconds, partway through the one-second punch.
            col.enabled = false;
            iTween.PunchScale(gameObject, Vector3.one * 2, 1);
            Destroy(gameObject, .5f);
        }
    }
}
