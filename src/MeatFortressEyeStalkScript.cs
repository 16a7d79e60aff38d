/*
 * Eye stalks sweep a beam by rotating rotBone, raycasting every frame and drawing the hit point
 * with a LineRenderer. When the ray hits the player, this stalk and all live siblings hide for two
 * seconds and the boss's static playerSeen flag is set; then the hidden stalks return to
 * searching. A hit of any damage type other than none or magical is reported to the boss as a
 * weak-spot hit and kills the stalk. OnEnable and OnDisable keep a static list, which lets stalks
 * act on each other and scale their sweep speed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolriVia;

public class MeatFortressEyeStalkScript : WardenBehaviour, IHurtable {
    [ReadOnly]
    [SerializeField]
    private State state;

    /// <summary>
    /// Holds every enabled stalk; it sets the sweep speed and is used for the group hide and seen
    /// calls.
    /// </summary>
    public static List<MeatFortressEyeStalkScript> eyeStalks = new List<MeatFortressEyeStalkScript>();

    public Transform rotBone;
    /// <summary>
    /// Static toggle read in Start, so stalks alternate sweep direction in the order they start.
    /// </summary>
    private static bool nextDirection;
    private bool left;
    private MeatFortressBossScript boss;
    private LineRenderer line;
    private Light spotlight;
    private Vector3 lineTarget;

    public bool dead
    {
        get
        {
            return state == State.dead;
        }
    }

    void OnEnable ()
    {
        eyeStalks.Add (this);
    }

    void OnDisable ()
    {
        eyeStalks.Remove (this);
    }

    void Awake ()
    {
        boss = FindObjectOfType<MeatFortressBossScript> ();
        line = GetComponentInChildren<LineRenderer> ();
        spotlight = GetComponentInChildren<Light> ();
    }

    void Start ()
    {
        left = nextDirection;
        nextDirection = !nextDirection;

        SearchInit ();
    }

    /// <summary>
    /// Searching does the real work and seen runs an empty update. The hiding and dead states do
    /// nothing here.
    /// </summary>
    void Update ()
    {
        switch (state) {
            case State.searching:
                SearchUpdate ();
                break;
            case State.seen:
                SeenUpdate ();
                break;
        }
    }

    void SearchInit ()
    {
        anim.SetTrigger ("Default");
        col.enabled = true;

        line.SetColors (Color.white, Color.white);
        spotlight.intensity = 3f;

        state = State.searching;
    }

    void SearchUpdate ()
    {
        // The ray starts one unit ahead of the line origin along the beam. The hit point is
        // converted to the line's local space and used as its end point.
        if (Physics.Raycast (line.transform.position + rotBone.forward, rotBone.forward, out hit)) {
            lineTarget = line.transform.InverseTransformPoint (hit.point);
            line.SetPosition (1, lineTarget);

            // HideInit inside PlayerSpotted leaves the searching state, so one coroutine starts
            // per sighting rather than one per frame.
            if (hit.transform == Player.instance.transform) {
                StartCoroutine (PlayerSpotted (Vector3.Distance (pos, Player.instance.pos) < 5f));
            }
        }

        // Degrees per second come from integer division: 4 stalks turn 22 degrees a second and 7
        // stalks turn 12.
        rotBone.Rotate (Vector3.right * Time.deltaTime * (left ? 1f : -1f) * (90 / eyeStalks.Count));
    }

    void SeenInit ()
    {
        line.SetColors (Color.red, Color.red);

        state = State.seen;
    }

    void SeenUpdate ()
    {

    }

    void SetOtherEyesToSeen ()
    {
        foreach (var other in eyeStalks) {
            if (other != this)
                other.SeenInit ();
        }
    }

    void HideInit ()
    {
        col.enabled = false;
        anim.SetTrigger ("Hide");

        line.SetColors (Color.clear, Color.clear);
        spotlight.intensity = 0f;

        state = State.hiding;

    }

    void SetOtherEyesToHide ()
    {
        foreach (var other in eyeStalks) {
            // Dead stalks are skipped so a hide never overwrites their dead state. This also keeps
            // them out of the return to searching.
            if (other != this && !other.dead)
                other.HideInit ();
        }
    }

    void DeadInit ()
    {
        col.enabled = false;
        anim.SetTrigger ("Die");

        line.SetColors (Color.clear, Color.clear);
        spotlight.intensity = 0f;

        state = State.dead;
    }

    /// <summary>
    /// Spotting hides this stalk and all other live ones, so the others stop casting while hidden;
    /// after 2 seconds every hidden stalk is returned to searching.
    /// </summary>
    IEnumerator PlayerSpotted (bool close)
    {
        HideInit ();
        SetOtherEyesToHide ();
        SparklerManager.Emit ("SurpriseGlyph", pos + up);
        MeatFortressBossScript.playerSeen = true;

        yield return new WaitForSeconds (2f);
        SearchInit ();
        foreach (var other in eyeStalks) {
            if (other.state == State.hiding)
                other.SearchInit ();
        }
    }

    /// <summary>
    /// Clears any pending Die trigger before returning to searching, so it cannot fire after the
    /// reset.
    /// </summary>
    public void Revive()
    {
        anim.ResetTrigger("Die");
        SearchInit();
    }

    /// <summary>
    /// Returns false and changes nothing for none or magical damage. Any other type reports the
    /// damage to the boss and kills the stalk, whatever the amount.
    /// </summary>
    public bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
    {
        if(type == DamageTypes.none || type == DamageTypes.magical)
        {
            return false;
        }

        sound.Play("Hurt");
        boss.HitWeakSpot(damage);

        MeatFortressBossScript.playerSeen = true;

        SparklerManager.Emit ("HitFlash", pos + up);
        CamRig.Shake(1f, 1f);

        DeadInit ();
        return true;
    }

    private enum State
    {
        searching,
        seen,
        hiding,
        dead
    }
}
