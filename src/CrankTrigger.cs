/*
 * Lets the player turn a crank by holding Use and pushing sideways. This drives a value t from 0
 * to 1, which sets both the crank's yaw and the playback position of each listed animator state.
 * Activate restarts the Operating coroutine. That coroutine parents the player to the crank so it
 * turns with it, reads input each frame, and fires an optional trap the first time a full turn is
 * reached. On release it restores the player and, if rubberBand is raised, unwinds t back to 0.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using SolriVia;

public class CrankTrigger : Trap
{
    public Animator[] mecanimControllers;

    [Tooltip("(Optional) Activate a zone cam when this crank is being operated.")]
    public ZoneCameraTrap zoneCam;

    [Tooltip("(Optional) Name of the Mecanim state in each of the controllers that will be scrubbed")]
    public string stateName;

    [Tooltip("(Optional) Trigger another trap when the crank is turned a full turn.")]
    public Trap trapOnFullTurn;

    [Range(0, 1)]
    [Tooltip("Does this Crank start turned? How far?")]
    public float t;

    [FormerlySerializedAs("limits")]
    [Tooltip("Allow player to keep pushing crank beyond a full turn, and wrap t instead of clamping it")]
    public bool wrapValue;

    [Tooltip("If raised this crank will automatically unwind when released")]
    public bool rubberBand;

    [Tooltip("If raised this crank will lock when it reaches a t of 1, and will not move again")]
    public bool lockOpen;
    private bool locked;

    private bool turnTrapTriggered;

    [Range(0, 360)]
    [Tooltip("How far does the player rotate the crank to execute one full turn? - Ignored if wrapValue is flagged.")]
    public int fullTurn = 360;


    [Range(0.01f, 10f)]
    [Tooltip("How fast does the crank turn?")]
    public float speed = 0.4f;

    void Start()
    {
        // Setting speed to 0 freezes each animator, so its state moves only when Play is called
        // with t as the normalized time.
        foreach (Animator anim in mecanimControllers)
        {
            anim.applyRootMotion = false;
            anim.speed = 0;
            anim.Play(stateName, 0, t);
        }
        // Wrapping jumps t between 0 and 1. With 360 degrees those two ends give the same angle,
        // so the crank does not visibly snap.
        if (wrapValue)
        {
            fullTurn = 360;
        }
    }

    public override void Activate()
    {
        base.Activate();
        // Stopping first keeps an earlier Operating or unwinding loop from changing t alongside
        // the new one.
        StopAllCoroutines();
        StartCoroutine(Operating());
    }

    IEnumerator Operating()
    {
        var playerAnim = Player.instance.GetComponent<Animator>();
        var playerSound = Player.instance.GetComponentInChildren<SoapboxManager>();

        Player.instance.transform.parent = transform;
        // Lock camera
        if (zoneCam) zoneCam.Activate();

        float inputVel = 0;
        float voThreshold = 0;
        yield return new WaitForSeconds(0.1f);

        // The loop ends when Use is released or when the player leaves the inactive state.
        while (WardenBehaviour.rewired.GetButton("Use") && Player.instance.state == Player.States.inactive)
        {
            inputVel = WardenBehaviour.rewired.GetAxis("MoveX");
            inputVel = inputVel.Clamp(-1, 1);

            playerAnim.SetFloat("XScale", inputVel);
            if (t >= 0 && t <= 1 && !locked)
            {
                // At full input and the default speed of 0.4, t goes from 0 to 1 in 2.5 seconds.
                t += inputVel * Time.deltaTime * speed;
            }
            if (sound)
            {
                if (inputVel != 0)
                {
                    sound.Play("Move");
                }
                else
                {
                    sound.Stop("Move");
                }
            }

            // A full turn is a push forward to 1, taken before wrapping resets t.
            bool fullTurnReached = t >= 1;
            if (wrapValue)
            {
                if (t > 1) { t = 0; } 
                else if (t < 0) { t = 1; }
            }
            else
            {
                t = Mathf.Clamp01(t);
            }

            RotateCrank();

            // turnTrapTriggered is never cleared here, so the full-turn trap and the lock each
            // happen at most once per component.
            if (!turnTrapTriggered && fullTurnReached)
            {
                turnTrapTriggered = true;
                if (trapOnFullTurn)
                {
                    trapOnFullTurn.Activate();
                }
                if (lockOpen)
                {
                    locked = true;
                }
            }


            // voThreshold starts at 0, so the voice plays on the first frame. After that it needs
            // 2 units of absolute input summed over time, for example 2 seconds at full push.
            voThreshold -= inputVel.Abs() * Time.deltaTime;
            if (voThreshold <= 0)
            {
                playerSound.Play("ObjectPushPullVO");
                voThreshold = 2;
            }
            yield return null;
        }

        if (zoneCam) zoneCam.Deactivate();
        if (sound)
        {
            sound.Stop("Move");
        }
        Deactivate();
        Player.instance.transform.parent = null;
        Player.instance.InactiveInit("idleTime?", 0.1f, "resetTimescale?", false);

        playerAnim.SetFloat("XScale", 0);
        playerSound.Play("ObjectPushPullEndVO");

        if (rubberBand && !locked)
        {
            // Unwinding stops when t reaches 0 or below, or once the inherited activated flag is
            // set. A new Activate also stops this coroutine.
            while (!activated && t > 0)
            {
                t -= Time.deltaTime * speed;
                RotateCrank();
                yield return null;
            }
        }
    }

    void RotateCrank()
    {
        // Example: t = 0.25 with fullTurn 360 gives a 90 degree yaw; with fullTurn 180 it gives
        // 45.
        transform.eulerAngles = Vector3.up * t * fullTurn;
        foreach (Animator anim in mecanimControllers)
        {
            anim.Play(stateName, 0, t);
        }
    }
}
