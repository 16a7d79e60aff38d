/*
 * Enemy shield that absorbs hits. Init records the owning enemy and passes it to any child
 * NaturalWeapon; the two-argument Init first seats the shield at a parent's origin. Drop releases
 * the shield into physics and forgets the owner. Hurt always reports the hit as taken, and while
 * an owner is set it also notifies the owner and flashes the shield.
 */
using System.Collections;
using UnityEngine;
using SolriVia;

public class ShieldScript : WardenBehaviour, IHurtable {
    
    [HideInInspector] public NaturalWeapon weapon;
    EnemyScript owner;

    public void Init (EnemyScript owner) {
        this.owner = owner;
        this.weapon = GetComponentInChildren <NaturalWeapon> ();
        if (this.weapon)
            weapon.Init (owner);
    }

    public void Init (EnemyScript owner, Transform parent) {
        transform.SetParent (parent);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        Init (owner);
    }

    public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
        if (owner) {
            owner.ShieldHit ();
            StartCoroutine (HitFlash ());
        }

        return true;
    }

    /// <summary>
    /// Sets _FlashPower to 1 on every material that has it, then fades it to 0 over half a second.
    /// </summary>
    IEnumerator HitFlash () {
        foreach (Renderer r in rens) {
            foreach (Material m in r.materials) {
                if (m.HasProperty ("_FlashPower"))
                    m.SetFloat ("_FlashPower", 1);
            }
        }

        float t = 1f;
        while (t > 0f) {
            t -= Time.deltaTime * 2;
            foreach (Renderer r in rens) {
                foreach (Material m in r.materials) {
                    if (m.HasProperty ("_FlashPower"))
                        m.SetFloat ("_FlashPower", t);
                }
            }
            yield return null;
        }
    }

    public void Drop () {
        rb.isKinematic = false;
        transform.SetParent (null, true);
        owner = null;
    }

}
