/*
 * Mortar shell that iTween moves at constant speed along four points: up to a randomized peak,
 * across to the target, and then 10 units below it.
 */
using SolriVia;
using UnityEngine;

public class PotshotMortar : PotshotProjectile
{
    
    [Range(1,30)] public float trajectoryPeak = 9f;

    readonly Vector3[] path = new Vector3[4];

    public override void Init (WEntity _owner, Vector3 targetPos) {
        base.Init (_owner, targetPos);

        // The collider stays off for the first 0.5 s, so contacts at the launch point are ignored.
        col.enabled = false;
        Invoke ("EnableCol", 0.5f);

        rb.AddTorque (100f * Random.onUnitSphere, ForceMode.Impulse);

        path [0] = pos;
        path [1] = pos + trajectoryPeak * Random.Range (0.8f, 1.2f) * Vector3.up;
        path [2] = targetPos;
        path [3] = targetPos + 10 * Vector3.down;

        iTween.MoveTo (this.gameObject, iTween.Hash ( "path", this.path, "speed", speed, "easetype", "linear" ));
    }

    void EnableCol () {
        col.enabled = true;
    }

    /// <summary>
    /// After the base damage, the shell hides, falls under gravity, and is removed 5 s later.
    /// </summary>
    protected override void OnCollisionEnter (Collision other) {
        base.OnCollisionEnter (other);
        col.enabled = false;
        ren.enabled = false;
        rb.useGravity = true;

        Destroy (gameObject, 5f);
    }
}
