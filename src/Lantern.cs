using UnityEngine;
using SolriVia;

[System.Obsolete]
public class Lantern : UIDCollectable {

    /// <summary>
    /// base.Start is not called here, so the UIDCollectable setup and culling are skipped.
    /// </summary>
    protected override void Start() {
        Debug.LogWarning("There is still a lantern in this level! Lanterns are obsolete, please replace me with a mote bundle!", this);
    }

    public override void Collect() {

        base.Collect();

        uGUI.guiSounds.Play("LanternCollect");
        SparklerManager.Emit("MoteCollect", pos);

        // Send player into the anim so the player can't move and the movespeed is set to 0
        Player.instance.InactiveInit("animState?", "LANTERNPICKUP");

        // Attach the lantern to the player's hand

        transform.parent = Player.instance.locators.rHand;
        transform.localPosition = Vector3.zero;

        // The collider is turned off so the lantern cannot be collected again during the
        // one-second hold.
        col.enabled = false;
        Destroy(gameObject, 1f);
    }
}
