/*
 * A block steered by StickShiftLever. Move shifts its rigidbody by a given displacement while it
 * is not falling, switching it light while driven and heavy at rest so other bodies barely shove
 * it. It also plays a slam when a fall stops, puffs dust at its emission points while moving, and
 * fades its gem's emission colour and gain. It damages breakable-tagged objects it hits.
 */
using UnityEngine;
using System.Collections;
using SolriVia;

[RequireComponent(typeof(Rigidbody))]
public class StickShiftTargetObject : WardenBehaviour
{

    Transform[] emissionPoints;
    public Renderer gemRen;

    [HideInInspector]
    public PointOfInterest poi;

    [Tooltip("If checked this object will be set to kinematic whenever it is not being moved. This may cause issues with falling, but will stop other blocks pushing this one around, make sure to test after setting.")]
    public bool toggleKinemacy;

    void Start()
    {
        poi = GetComponentInChildren<PointOfInterest>();
        // The heavy resting mass resists pushes; Move drops it to 1 only while the block is being
        // driven.
        rb.mass = 10000;
        if (toggleKinemacy)
        {
            rb.isKinematic = true;
        }
        var emittTrans = transform.FindChild("EmissionPoints");
        if (emittTrans)
        {
            // GetComponentsInChildren includes the EmissionPoints transform itself, so dust also
            // appears at that parent.
            emissionPoints = emittTrans.GetComponentsInChildren<Transform>();
        }
    }

    float yVelLastFrame;
    void Update()
    {
        // A slam is a frame falling faster than 1 unit per second followed by a frame whose y
        // velocity is at or above 0.
        if (yVelLastFrame < -1)
        {
            if (rb.velocity.y >= 0 && sound)
            {
                sound.Play("Slam");
            }
        }
        yVelLastFrame = rb.velocity.y;
    }

    public void Move(Vector3 vel)
    {
        // Moves are refused while falling faster than 1 unit per second, so a block cannot be
        // steered in mid-fall; only the move sound is stopped then.
        if (rb.velocity.y >= -1)
        {
            // vel is a displacement already scaled by the caller's time step and speed.
            rb.MovePosition(pos + vel);
            if (vel.magnitude > 0)
            {
                rb.mass = 1;
                if (toggleKinemacy)
                {
                    rb.isKinematic = false;
                }
                EmitParticles();

                if (sound)
                {
                    sound.Play("Move");
                }
            }
            else
            {
                rb.mass = 10000;
                if (toggleKinemacy)
                {
                    rb.isKinematic = true;
                }

                if (sound)
                {
                    sound.Stop("Move");
                }
            }
        }
        else
        {
            if (sound)
            {
                sound.Stop("Move");
            }
        }
    }

    void EmitParticles()
    {
        if (emissionPoints != null)
        {
            foreach (Transform emit in emissionPoints)
            {
                SparklerManager.Emit("DustPuff", emit.position);
            }
        }
    }

    public void SetColour(Color c)
    {
        // Each call starts a new coroutine, so repeated calls run side by side on the same
        // material.
        StartCoroutine(LerpCol(c));
    }

    IEnumerator LerpCol(Color c)
    {
        float t = 0;
        while (t < 1)
        {
            gemRen.material.LerpCol("_EmissionColor", c, t);
            // t grows by frame time, so each fade lasts about one second.
            t += Time.deltaTime;
            yield return null;
        }
    }

    public void SetEmission(float f)
    {
        StartCoroutine(LerpFloat(f));
    }
    IEnumerator LerpFloat(float f)
    {
        float t = 0;
        while (t < 1)
        {
            gemRen.material.LerpFloat("_EmissionGain", f, t);
            t += Time.deltaTime;
            yield return null;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Entities/Breakable")
        {
            // The direction passed runs from the first contact point to the hit object's position,
            // with 5 damage.
            SendHurt(other.transform, 5, DamageTypes.none, other.transform.position - other.contacts[0].point, false);
        }
    }
}
