/*
 * Hurtable boss heart: non-magical hits pass their damage to the boss given to Init and add a
 * shake and a flash. Magical hits are refused with false.
 */
using SolriVia;
using UnityEngine;

public class BossHeartScript : SuperBehaviour, IHurtable {
    BaseBossScript boss;

    public void Init (BaseBossScript _boss) {
        this.boss = _boss;
    }

    void Start () {
        gameObject.layer = LayerMask.NameToLayer ("Trigger/Enemy");
    }

    public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false) {
        if (type == DamageTypes.magical) {
            return false;
        }

        boss.HitHeart (damage);
        CamRig.Shake (0.5f, 1f);
        SparklerManager.Emit ("HitFlash", pos);
        return true;
    }
}
