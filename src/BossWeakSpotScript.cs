using UnityEngine;
using SolriVia;
using JetBrains.Annotations;

//This script holds the data for the Boss weak spot objects, which is what you're actually supposed to hit

public class BossWeakSpotScript : SuperBehaviour, IHurtable {
    public Trap trapOnHit;
    BaseBossScript boss;
    public void Init (BaseBossScript owner) {
        boss = owner;
    }

    void Start(){
        gameObject.layer = LayerMask.NameToLayer("Trigger/Enemy");
    }

    /// <summary>
    /// Every hit counts, whatever its type or damage.
    /// </summary>
    public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
        Hit ();
        return true;
    }

    //Gets called by behaviour trees
    [UsedImplicitly]
    void Stun () {
        Hit();
    }

    void Hit () {
        // trapOnHit must be assigned, or this throws before the boss is told.
        trapOnHit.Activate();
        boss.HitWeakSpot(1);
        CamRig.Shake(0.1f, 1);
        SparklerManager.Emit("HitFlash", pos);
    }
}
