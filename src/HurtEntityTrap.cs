/*
 * Deals magical damage to each listed transform, with a zero direction and the final flag false.
 */
using UnityEngine;


public class HurtEntityTrap : Trap
{
    public Transform[] entities;
    public int damage;

    public override void Activate()
    {
        base.Activate();

        #region DAMAGE_ENTITIES
        foreach (Transform trans in entities)
        {
            SendHurt(trans, damage, DamageTypes.magical, Vector3.zero, false);
        }
        #endregion
    }
}
