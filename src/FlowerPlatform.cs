/*
 * Grows a flower stem while it is being channelled and shrinks it back after a delay. Channel
 * builds up growForce and resets shrinkTimer. Update spends growForce to ease the growth value t
 * toward 1.2, or, once the timer has run out, eases t toward -0.4 at shrinkSpeed. While t is
 * positive, it lays each stem joint along the SollaTo path, puts the flower on the second-to-last
 * joint, and scrubs the FLOURISH animation to t. The flower collider is turned on while t is above
 * 0.3.
 */
using UnityEngine;


public class FlowerPlatform : FlourishTarget
{
    #region DECLARATIONS

    [Header("Flower Platform Vars")]
    public GameObject stemParent;
    public Transform flower;
    public Collider flowerCollision;
    [Range(0f, 1f)]
    public float shrinkSpeed;
    [Range(0f, 30f)]
    public float delayBeforeShrink;
    public Renderer bulbRen;
    public Material normMat;
    public Material shrinkMat;
    private SollaTo tween;
    private Transform[] stemJoints;
    [ReadOnly]
    public float t;
    [Range(0f, 1f)]
    public float growSpeed = 1f;
    [ReadOnly]
    public float shrinkTimer;
    [ReadOnly]
    public float growForce;

    #endregion

    #region EVENTS

    new void Start()
    {
        base.Start();
        // At speed 0 the animators advance only through the normalized-time Play calls in Update.
        foreach (Animator anim in anims)
            anim.speed = 0f;

        if (!flowerCollision)
            Debug.LogError("No flowerCollision assigned to " + name, this);
        flowerCollision.enabled = false;

        tween = GetComponentInChildren<SollaTo>();
        if (!tween)
            Debug.LogError("No SollaTo found under " + name, this);

        if (stemParent)
            stemJoints = stemParent.GetComponentsInChildren<Transform>();
        else
            Debug.LogError("No stemParent assigned to " + name, this);

        // A positive shrinkSpeed shows shrinkMat, marking a flower that will shrink back.
        bulbRen.material = shrinkSpeed > 0f ? shrinkMat : normMat;
    }


    void Update()
    {
        if (growForce > 0f)
        {
            growForce -= Time.deltaTime;
            // Easing only approaches its target, so aiming past 1 lets t actually reach 1.
            // Example: with growSpeed 1, growForce 1 and a 0.02 s frame, t closes 2% of the gap
            // per frame.
            t = Mathf.LerpAngle(t, 1.2f, Time.deltaTime * growSpeed * growForce);
            sound.Play("Grow");
        }
        else if (shrinkSpeed > 0f && shrinkTimer <= 0f && t > 0f)
        {
            t = Mathf.LerpAngle(t, -0.4f, Time.deltaTime * shrinkSpeed);
            sound.Play("Grow");
        }
        else if (shrinkTimer > 0f)
        {
            shrinkTimer -= Time.deltaTime;
            sound.Stop("Grow");
        }
        else
            sound.Stop("Grow");


        if (t > 0f)
        {
            flowerCollision.enabled = t > 0.3f;

            // Needs at least two joints. GetComponentsInChildren includes stemParent itself in
            // that list.
            flower.position = stemJoints[stemJoints.Length - 2].position;
            flower.up = stemJoints[stemJoints.Length - 2].right;

            for (int i = 0; i < stemJoints.Length; i++)
            {
                // Joint i sits at fraction i*t/Length along the path. Example: 5 joints with t = 1
                // sit at 0, 0.2, 0.4, 0.6 and 0.8.
                stemJoints[i].position = tween.GetPoint((i * t) / stemJoints.Length);
                stemJoints[i].rotation = Quaternion.LookRotation(tween.GetFacing((i * t) / stemJoints.Length), Vector3.up);
                // Turns the joint so its X axis points where its Z axis faced after LookRotation.
                stemJoints[i].right = stemJoints[i].forward;
            }

            foreach (Animator anim in anims)
            {
                anim.Play("FLOURISH", 0, t);
            }
        }
    }

    #endregion


    #region VIRTUAL_OVERRIDE

    public override void Channel()
    {
        // Each call raises growForce by Time.deltaTime*5, capped at 1. Calls on consecutive frames
        // fill it in about 0.2 seconds.
        growForce = Mathf.MoveTowards(growForce, 1f, Time.deltaTime * 5f);
        shrinkTimer = delayBeforeShrink;
    }
    #endregion
}
