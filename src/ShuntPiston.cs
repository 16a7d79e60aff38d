/*
 * Lets the player push a piston by holding Use and moving forward. This advances a value t that
 * scrubs each listed animator state through a sine ease. Activate restarts Operating. That
 * coroutine binds the player to the piston, projects stick input onto the player's forward axis,
 * and fires an optional trap the first time t reaches 1. On release it restores the player and,
 * unless automatic decompression is off, waits and then runs Decompress to bring t back to 0.
 */
using UnityEngine;
using System.Collections;
using SolriVia;

public class ShuntPiston : Trap {

    [Header ("Scrub Animations")]
    public Animator[] mecanimControllers;

    [Tooltip ("Name of the Mecanim state in each of the controllers that will be scrubbed")]
    public string stateName;

    [Header ("Settings")]
    [Tooltip ("Optionally trigger another trap when the crank is turned a full turn.")]
    public Trap trapOnCompress;

    [Tooltip("Once piston is released it will return to it's resting point after the below delay, unless decompressAfterComplete is lowered and the piston is pushed all the way in")]
    public bool decompressAfterComplete;

    [Tooltip("Starting value of the piston"), Range(0,1)]
    public float t;
    bool compressTrapTriggered;

    [Tooltip("Once piston is released it will return to it's resting point after the below delay, unless decompressAfterComplete is lowered and the piston is pushed all the way in")]
    public bool decompressAutomatically = true;
    [Range (0, 10)]
    public float delayBeforeAutoDecompress = 1;

    [Tooltip("How fast does the piston compress/decompress?"), Range(0.1f, 10)]
    public float speed = 1;
	
	void Start () {
        // Speed 0 freezes the animators, so Play with a normalized time is the only thing that
        // moves them.
        foreach (Animator anim in mecanimControllers)
        {
            anim.applyRootMotion = false;
            anim.speed = 0;
        }
    }

    public override void Activate()
    {
        base.Activate();
        StopAllCoroutines();
        StartCoroutine(Operating());
    }

    IEnumerator Operating()
    {
        var inputVel = Vector3.zero;
        var playerAnim = Player.instance.GetComponent<Animator>();
        Player.instance.InactiveInit("animTrigger?", "Shunting");
        Player.instance.transform.parent = transform;
        // Facing the player along the inherited fwd makes the local z axis used below point along
        // the push.
        Player.instance.fwd = fwd;

        float voThreshold = 0;
        yield return new WaitForSeconds(0.1f);

        // Unlike the crank, this loop depends only on holding the Use button.
        while (WardenBehaviour.rewired.GetButton("Use"))
        {
            inputVel.x = WardenBehaviour.rewired.GetAxis("MoveX");
            inputVel.z = WardenBehaviour.rewired.GetAxis("MoveY");
            inputVel = Vector3.ClampMagnitude(inputVel, 1);

            // Input is turned into camera orientation and then into the player's local space. Only
            // the part along the player's forward drives the piston, so pushing sideways gives 0.
            inputVel = Player.instance.transform.InverseTransformDirection(CamRig.GetRigOrientation() * inputVel);
            playerAnim.SetFloat("XScale", inputVel.z);

            // t advances only while it is below 1. At full push and speed 1, it goes from 0 to 1
            // in one second.
            if (t < 1) { t += inputVel.z * Time.deltaTime * speed; }
            foreach(Animator anim in mecanimControllers) {
                // Sine easing: t = 0.5 plays the state at about 0.707, so motion is fast early and
                // slows near full compression.
                anim.Play(stateName, 0, Mathf.Sin(t * Mathf.PI * 0.5f));
            }

            if (!compressTrapTriggered && t >= 1)
            {
                compressTrapTriggered = true;
                if (trapOnCompress)
                {
                    trapOnCompress.Activate();                
                }
                // With decompressAfterComplete lowered, a full compression turns off automatic
                // decompression for good and leaves the piston pushed in.
                if (!decompressAfterComplete)
                {
                    decompressAutomatically = false;
                }
            }
            
            // Voice pacing matches the crank: the first frame plays a line, then 2 seconds of full
            // push pass between lines.
            voThreshold -= inputVel.z.Abs() * Time.deltaTime;
            if (voThreshold <= 0)
            {
                Player.instance.PlayVoice("ObjectPushPullVO");
                voThreshold = 2;
            }
            yield return null;
        }

        Deactivate();
        Player.instance.transform.parent = null;
        Player.instance.InactiveInit("idleTime?", 0.1f, "resetTimescale?", false);

        playerAnim.SetFloat("XScale", 0);
        Player.instance.PlayVoice("ObjectPushPullEndVO");

        // This flag is read only after release, so a change made during this push already applies.
        if (decompressAutomatically)
        {
            yield return new WaitForSeconds(delayBeforeAutoDecompress);
            StartCoroutine(Decompress());
        }
    }

    IEnumerator Decompress()
    {
        // At speed 1, a fully compressed piston returns to rest in about one second. The last step
        // can leave t slightly below 0.
        while (t > 0)
        {
            t -= Time.deltaTime * speed;
            foreach (Animator anim in mecanimControllers)
            {
                anim.Play(stateName, 0, Mathf.Sin(t * Mathf.PI * 0.5f));
            }
            yield return null;
        }
    }
}
