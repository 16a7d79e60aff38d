/*
 * Breakable crystals for a final fight, tracked in a static list. Each crystal takes maxHp (30)
 * damage, then shatters into debris and regrows 10 s later. Breaking the last crystal in the list
 * interrupts the final bosses and sets the shared flag that cancels any pending regrowth.
 */
using System.Collections;
using SolriVia;
using UnityEngine;

public class FinalFightCrystal : WardenBehaviour, IHurtable {
    const int maxHp = 30;

    [ReadOnly]
    public Transform completeCrystal;
    [ReadOnly]
    public Transform debrisCrystal;
    [ReadOnly]
    public Transform targetObject;
    [ReadOnly]
    public Transform prisonTarget;
    [ReadOnly]
    public GameObject breakSoundObject;


    int hp;

    /// <summary>
    /// Shared by every crystal; Init clears it and breaking the last crystal sets it.
    /// </summary>
    static bool dontRegenerate;

    /// <summary>
    /// Holds the crystals that are whole: Init adds a crystal, and breaking or disabling removes
    /// it. Start and each regrowth both go through Init, so the list tracks the living crystals.
    /// </summary>
    static readonly System.Collections.Generic.List<FinalFightCrystal> crystals = new System.Collections.Generic.List<FinalFightCrystal>();

    void Start () {
        completeCrystal.gameObject.SetActive (true);
        debrisCrystal.gameObject.SetActive (false);
        Init ();
    }

    void Init () {
        dontRegenerate = false;
        completeCrystal.gameObject.SetActive (true);
        debrisCrystal.gameObject.SetActive (false);
        targetObject.gameObject.SetActive (true);

        switch (BaseFinalBossScript.pick) {
            case BaseFinalBossScript.FinalBossPick.emperor:

                break;
            case BaseFinalBossScript.FinalBossPick.nyona:

                break;

        }

        crystals.Add (this);
        hp = maxHp;

    }

    public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
        this.hp -= damage;
        CamRig.Shake (0.5f, 0.5f);
        SparklerManager.Emit ("HitFlash", pos);

        if (hp <= 0) {
            Destroy ();
        }
        return true;
    }

    void Destroy () {
        sound.Play ("Smash");
        breakSoundObject.transform.parent = null;
        Destroy (this.breakSoundObject, 2f);
        completeCrystal.gameObject.SetActive (false);
        debrisCrystal.gameObject.SetActive (true);
        debrisCrystal.parent = null;

        if (dontRegenerate) {
            Destroy (transform.gameObject);
        }

        // Pushes each debris piece out from the crystal centre with force 200 over a 50-unit
        // radius.
        foreach (Rigidbody a in debrisCrystal.GetComponentsInChildren<Rigidbody>()) {
            a.AddExplosionForce (200, pos, 50);
        }

        targetObject.gameObject.SetActive (false);
        crystals.Remove (this);

        // Example with three crystals: the first two breaks start regrowth timers. If neither
        // timer has finished, the third break empties the list, ends the fight and cancels both
        // timers through dontRegenerate.
        if (crystals.Count == 0) {
            BaseFinalBossScript.InterruptFinalBosses ();
            dontRegenerate = true;
        } else
            StartCoroutine (this.DoRegenerate ());
    }

    void OnDisable () {
        crystals.Remove (this);
    }

    /// <summary>
    /// Counts down 10 s of frame time, stopping early if dontRegenerate turns on.
    /// </summary>
    IEnumerator DoRegenerate () {
        float respawnTimer = 10f;
        while (respawnTimer > 0f) {
            if (dontRegenerate) {
                yield break;
            }
            respawnTimer -= Time.deltaTime;
            yield return null;
        }
        Init ();
    }
}
