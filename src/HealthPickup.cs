using UnityEngine;
using System.Collections.Generic;
using SolriVia;

public class HealthPickup : UIDCollectable {

    // HealthPickups use static functions and lists to keep track of how many is in the scene at a given time,
    // which is very useful in cutscene logic.

    static readonly List<HealthPickup> pickups = new List<HealthPickup>();
    public static int numPickups { get { return pickups.Count; } }

    /// <summary>
    /// Registering on enable and unregistering on disable means numPickups counts only active
    /// pickups. Destroyed ones drop out through OnDisable.
    /// </summary>
    void OnEnable() { pickups.Add(this); }
    void OnDisable() { pickups.Remove(this); }

    protected override void Start () {
        base.Start();
        StartCoroutine(CullSoapbox(30));
	}

    public override void Collect() {

        base.Collect();
        sound.Play("Collect");

        SparklerManager.Emit("HealthCollect", pos);
        SparklerManager.Emit("HealthCollectSpeck", pos, 5);

        // This raises maximum health, unlike HealthPop, which restores a pip.
        Player.instance.IncreaseMaxHealth();
        CheevoManager.IncrementStat(eStats.secretHealthFound);
        CheevoManager.IncrementStat(eStats.totalHealthFound);

        // Send player into the anim so the player can't move and the movespeed is set to 0
        Player.instance.InactiveInit("animState?", "HEALTHPICKUP");

        // Pick the thing up into the player's hands
        transform.parent = Player.instance.locators.rHand;
        transform.localPosition = Vector3.zero;

        // The collider is turned off so the pickup cannot be collected again while it sits in the
        // hand.
        col.enabled = false;
        iTween.PunchScale(gameObject, Vector3.one * 3, 1);
        // The 1.5 second delay lets the one-second punch play in hand first.
        Destroy(gameObject, 1.5f);
    }
}
