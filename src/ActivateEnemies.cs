/*
 * Hides a set of enemies when the scene starts and reveals them when the trap fires. On reveal it
 * can turn them on the player and start an ambush animation on each one.
 */
using UnityEngine;
using UnityEngine.Serialization;

[AddComponentMenu("Warden/Trap/Activate Enemies")]
public class ActivateEnemies : Trap
{

    public EnemyScript[] enemies;
    public bool targetPlayer;

    [Tooltip("Set this trigger on the enemies' animators when they are activated. Used to display ambush animations.")]
    public string animTriggerOnActivate;

    [Tooltip("Forces the animation to play instead of triggering it.")]
    public bool forceAnim;

    [Tooltip("Don't auto-disable enemies in Start")]
    [FormerlySerializedAs("startActivated")]
    public bool enemiesStayOn;

    void Start()
    {
        // When enemiesStayOn is raised, the enemies keep whatever active state the scene gave
        // them. Null slots are skipped here and in Activate.
        if (!enemiesStayOn)
        {
            foreach (EnemyScript enemy in enemies)
            {
                if (enemy)
                {
                    enemy.gameObject.SetActive(false);
                }
            }
        }
    }

    public override void Activate()
    {
        foreach (var enemy in enemies)
        {
            if (!enemy)
            {
                continue;
            }
            enemy.gameObject.SetActive(true);
            if (targetPlayer)
            {
                enemy.TargetPlayer(true);
            }
            // forceAnim passes this string to Play as a state name; otherwise it goes to
            // SetTrigger as a trigger parameter, so the string must fit the chosen path.
            if (animTriggerOnActivate != string.Empty)
            {
                if (forceAnim)
                {
                    enemy.GetComponent<Animator>().Play(animTriggerOnActivate);
                }
                else
                {
                    enemy.GetComponent<Animator>().SetTrigger(animTriggerOnActivate);
                }
            }
        }
    }
}
