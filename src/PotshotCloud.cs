/*
 * After Init, grows from zero scale at speed units per second until its x scale reaches maxSize,
 * then removes itself. Poison effects emit at the owner's head. Example: maxSize 5 at speed 30
 * takes about 0.17 s.
 */
using System.Collections;
using SolriVia;
using UnityEngine;

public class PotshotCloud : PotshotProjectile
{
    
    [Range(1,30)] public float maxSize = 5f;

    public override void Init (WEntity _owner, Vector3 targetPos) {
        base.Init (_owner, targetPos);
        StartCoroutine (Expand ());

        SparklerManager.Emit ("SpewPoison", owner.head.pos);
        SparklerManager.Emit ("SpewPoison-Distortion", owner.head.pos);
    }

    IEnumerator Expand () {
        scale = Vector3.zero;
        while (scale.x < maxSize) {
            scale += Vector3.one * Time.deltaTime * speed;
            yield return null;
        }

        Destroy (gameObject);
    }

    
}
