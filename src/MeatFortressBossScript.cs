/*
 * Drives a boss that wanders the arena, slams at the player and can only be hurt after every eye
 * stalk is dead. Start leaves it in its sleeping collider set, and Woken arms the smash weapon,
 * switches to the flying colliders and starts DoLoiter. DoLoiter walks to random flat points
 * within 50 units, breaking off into DoSlam when the player is within 5 units or playerSeen is
 * set. Once all of MeatFortressEyeStalkScript.eyeStalks are dead it runs DoStunned, which opens a
 * hurt window. From that window the boss dies, or recovers and flails, and then advances the stage
 * or revives the eyes. Exactly one of the sleep, crash and flying colliders is switched on at each
 * change.
 */
using System.Collections;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

public class MeatFortressBossScript : BaseBossScript
{
    const float loiterSpeed = 5.0f;
    const float angrySpeed = 25.0f;

    [Header("= Meat Fortress Properties")]
    public Trap[] stageEndTraps;
    public Trap potControlTrap;

    [ReadOnly] public Transform smashWeapon;
    [ReadOnly] public Transform colSleep;
    [ReadOnly] public Transform colCrash;
    [ReadOnly] public Transform colFlying;
    public GameObject crystalMesh;
    public GameObject crystalDestructionMesh;
    /// <summary>
    /// Static, so one value is shared by every instance. DoLoiter answers it with three slams, and
    /// DoSlam clears it when done.
    /// </summary>
    public static bool playerSeen;

    protected override void Start()
    {
        base.Start();
        
        smashWeapon.gameObject.SetActive(false);
        colSleep.gameObject.SetActive(true);
        colCrash.gameObject.SetActive(false);
        colFlying.gameObject.SetActive(false);
    }

    public override void BeginAwaken()
    {
        sound.Play("Awaken");

        base.BeginAwaken();
    }

    protected override void Woken()
    {
        base.Woken();
        StartCoroutine(DoLoiter());

        smashWeapon.gameObject.SetActive(true);
        colSleep.gameObject.SetActive(false);
        colCrash.gameObject.SetActive(false);
        colFlying.gameObject.SetActive(true);
    }

    protected override void ShowName()
    {
        base.ShowName();
        sound.Play("Roar");
    }

    IEnumerator DoLoiter()
    {
        if (debugThis) Debug.Log("DoLoiter");
        
        while (true)
        {
            // The outer loop never ends. After a stun the break leaves only the inner loop, and a
            // new destination is picked.
            Vector3 dest = SuperBehaviour.Flatten(Random.insideUnitSphere * 50);
            while (pos != dest)
            {
                // Yields before stepping, so pos moves at most loiterSpeed × deltaTime per frame.
                yield return null;
                pos = pos.Step(dest, loiterSpeed * Time.deltaTime);
                
                // Both checks can fire in the same frame, giving one slam and then three more.
                if (distanceToPlayer < 5)
                {
                    yield return StartCoroutine(DoSlam(1));
                }

                if (playerSeen)
                {
                    yield return StartCoroutine(DoSlam(3));
                }
                
                int eyesDead = 0;

                foreach (MeatFortressEyeStalkScript eye in MeatFortressEyeStalkScript.eyeStalks)
                {
                    if (eye.dead)
                    {
                        eyesDead++;
                    }
                }

                // An empty eyeStalks list counts as all dead, since 0 ≥ 0, so the boss stuns
                // straight away.
                if (eyesDead >= MeatFortressEyeStalkScript.eyeStalks.Count)
                {
                    yield return StartCoroutine(DoStunned());
                    break;
                }
            }
        }
    }

    IEnumerator DoSlam(int slams)
    {
        if (debugThis) Debug.Log("DoSlam");
        sound.Play("Roar");
        
        while (slams > 0)
        {
            // Earlier slams chase longer: with three slams the chases last 0.9, 0.6 and 0.3
            // seconds at 25 units per second, each followed by a two-second attack wait.
            float moveToTime = 0.3f * slams;
            
            while (moveToTime > 0)
            {
                pos = pos.Step(Player.instance.pos.Flat(), angrySpeed * Time.deltaTime);
                moveToTime -= Time.deltaTime;
                yield return null;
            }

            anim.SetTrigger("Attack");
            yield return new WaitForSeconds(2.0f);

            slams--;
        }

        playerSeen = false;
    }

    [UsedImplicitly] void SlamCallback()
    {
        sound.Play("Slam");

        CamRig.Shake(2.0f, 2.0f);
    }

    IEnumerator DoStunned()
    {
        if (debugThis) Debug.Log("DoStunned");
        SetHeartThreshold();

        potControlTrap.Activate();
        
        smashWeapon.gameObject.SetActive(false);
        colSleep.gameObject.SetActive(false);
        colCrash.gameObject.SetActive(true);
        colFlying.gameObject.SetActive(false);
        
        anim.SetTrigger("Crash");
        
        yield return new WaitForSeconds(1);
        
        // The window ends early once healthAtThreshold is true.
        float t = defaultVulnerableTime;
        while (!healthAtThreshold && t > 0)
        {
            t -= Time.deltaTime;
            yield return null;
        }
        
        // On death the crash colliders stay on and the weapon stays off before Die.
        if (heartHealth <= 0)
        {
            colSleep.gameObject.SetActive(false);
            colCrash.gameObject.SetActive(true);
            colFlying.gameObject.SetActive(false);

            smashWeapon.gameObject.SetActive(false);
            Die();
            yield break;
        }
        
        anim.SetTrigger("Default");
        potControlTrap.Deactivate();

        yield return new WaitForSeconds(2);
        smashWeapon.gameObject.SetActive(true);
        colSleep.gameObject.SetActive(false);
        colCrash.gameObject.SetActive(false);
        colFlying.gameObject.SetActive(true);
        
        yield return StartCoroutine(DoFlail());
        
        // Checked after the flail, so the stage advances only once the flail has finished. If the
        // threshold was missed, all eyes revive and must be killed again.
        if (healthAtThreshold)
        {
            AdvanceStage();
        }
        else
        {
            foreach (MeatFortressEyeStalkScript eye in MeatFortressEyeStalkScript.eyeStalks)
            {
                eye.Revive();
            }
        }
    }

    IEnumerator DoFlail()
    {
        if (debugThis) Debug.Log("DoFlail");
        
        anim.SetTrigger("Spin");
        
        yield return new WaitForSeconds(1);

        // Follows the player for ten seconds at a fifth of angrySpeed, which is 5 units per
        // second.
        float t = 10;
        while (t > 0)
        {
            pos = pos.Step(Player.instance.pos.Flat(), angrySpeed * 0.2f * Time.deltaTime);
            t -= Time.deltaTime;
            yield return null;
        }
        
        anim.SetTrigger("Default");
    }

    protected override void AdvanceStage()
    {
        // Runs before base.AdvanceStage, so the index is the stage being left. At stage 0 with two
        // traps, trap 0 fires, and a stage beyond the array fires nothing.
        if (stageEndTraps.Length > stage)
        {
            stageEndTraps[stage].Activate();
        }
        base.AdvanceStage();
    }

    public override void HitWeakSpot(int damage)
    {
        base.HitWeakSpot(damage);

        sound.Play("Hurt");
    }

    public override void HitHeart(int damage)
    {
        base.HitHeart(damage);

        sound.Play("Hurt");
    }

    protected override void Die()
    {
        sound.Play("Death");
        
        base.Die();
    }

    //Animation events
    [UsedImplicitly] void GroundDustVFX()
    {
        sound.Play("Slam");
        CamRig.Shake(1.5f, 1.0f);
        // Scatters 24 roof dust bursts at height 45, across a flat disc up to 70 units from the
        // origin.
        for (int a = 0; a < 24; a++)
        {
            SparklerManager.Emit("RoofDust", Vector3.up * 45 + SuperBehaviour.Flatten(Random.insideUnitSphere * 70), 20);
        }
        SparklerManager.Emit("FortressEdgeDust", pos, Vector3.up);
    }

    [UsedImplicitly] void SwapCrystal()
    {
        sound.Play("CrystalBreak");
        CamRig.Shake(2.0f, 1.0f);
        crystalMesh.SetActive(false);
        // Unparenting keeps its world position, so the broken crystal no longer follows the boss's
        // movement.
        crystalDestructionMesh.transform.parent = null;
        crystalDestructionMesh.SetActive(true);
    }

    /// <summary>
    /// Public way to call the protected Die.
    /// </summary>
    public void ForceDie()
    {
        Die();
    }
}
