/*
 * Moves this object between loweredTrans and raisedTrans, reversing direction on each activation.
 * A progress value t from 0 to 1 is stepped in fixed time and mapped through speedCurve, then used
 * to lerp between the two anchors. state records whether the elevator is at rest at an end or
 * moving, and which way. On reaching an end, and at Start for the starting end, the matching
 * trapsOnUp or trapsOnDown are activated. Deactivate freezes the elevator where it is.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(Rigidbody))]
public class ElevatorTrap : Trap
{
    private enum State
    {
        atBottom,
        atTop,
        rising,
        lowering
    }

    #region DECLARATIONS

    public Transform raisedTrans;

    public Transform loweredTrans;

    [Range(0.01f, 2f)]
    public float speedMultiplier = 0.1f;

    [Tooltip("This curve should start at 0 and end at 1, or you will have a bad time.")]
    public AnimationCurve speedCurve;

    [Tooltip("If flagged the elevator will move to its lowered pos when first activated, rather than its raised pos.")]
    public bool startRaised;

    public bool debugThis;

    public Trap[] trapsOnUp;

    public Trap[] trapsOnDown;

    /// <summary>
    /// The anchors are read on every step, so moving them during travel changes the path.
    /// </summary>
    Vector3 raisedPos { get { return raisedTrans.position; } }
    Vector3 loweredPos { get { return loweredTrans.position; } }

    State state = State.atBottom;

    /// <summary>
    /// Shown read-only in the Inspector so the current progress can be watched.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private float t;

    #endregion


    /// <summary>
    /// Editor Reset makes the body kinematic and interpolated.
    /// </summary>
    void Reset()
    {
        rb.isKinematic = true;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
    }


    void Start()
    {
        if (startRaised)
        {
            state = State.atTop;
            t = 1f;
            foreach (Trap trap in trapsOnUp)
                trap.Activate();
        }
        else
        {
            state = State.atBottom;
            t = 0f;
            foreach (Trap trap in trapsOnDown)
                trap.Activate();
        }
    }


    #region VIRTUAL_OVERRIDES

    public override void Activate()
    {
        base.Activate();

        StopAllCoroutines();

        // Lowering or resting at the bottom rises; anything else lowers.
        if (state == State.atBottom || state == State.lowering)
            StartCoroutine(Rise());
        else
            StartCoroutine(Lower());
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // state stays rising or lowering, so the next Activate reverses the direction it had been
        // moving.
        StopAllCoroutines();
    }

    #endregion


    #region HELPERS

    IEnumerator Rise()
    {
        if (debugThis) Debug.Log(name + " elevator commencing Rise()");

        state = State.rising;

        while (t < 1)
        {
            // Example: speedMultiplier 0.1 with a 0.02 s fixed step adds 0.002 per step, so a full
            // trip takes 500 steps, or 10 seconds.
            t += Time.fixedDeltaTime * speedMultiplier;
            pos = Vector3.Lerp(loweredPos, raisedPos, speedCurve.Evaluate(t));
            yield return new WaitForFixedUpdate();
        }

        // The last step can overshoot past 1, so t is clamped to exactly 1 before the next trip.
        t = 1;
        state = State.atTop;

        if (debugThis) Debug.Log(name + " elevator finished Rise()");

        foreach (Trap trap in trapsOnUp)
            trap.Activate();
    }


    IEnumerator Lower()
    {
        if (debugThis) Debug.Log(name + " elevator commencing Lower()");

        state = State.lowering;

        while (t > 0)
        {
            t -= Time.fixedDeltaTime * speedMultiplier;
            pos = Vector3.Lerp(loweredPos, raisedPos, speedCurve.Evaluate(t));
            yield return new WaitForFixedUpdate();
        }

        // Same clamp at the bottom, where the last step can undershoot past 0.
        t = 0;
        state = State.atBottom;

        if (debugThis) Debug.Log(name + " elevator finished Lower()");

        foreach (Trap trap in trapsOnDown)
            trap.Activate();
    }

    #endregion
}
