/*
 * Controls a nav-mesh boss whose DoAggress loop chases the player. It slams or sweeps when the
 * player is inside the attack range and cone, and spits mudballs on a random timer. The coroutines
 * mainly set animator triggers and wait out clip lengths; methods marked UsedImplicitly produce
 * the hits, rocks and bullets. Channeling a grown bulb sets the static flourished flag, which
 * turns a slam into a stun window where slams can chain three deep. At the third level, heart
 * health decides between death and a stage advance that spawns minions and then rolls at the
 * player.
 */
using UnityEngine;
using System.Collections;
using SolriVia;
using JetBrains.Annotations;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class MudQueenBossScript : BaseBossScript {

    #region Variables

    [Header("= Mud Queen Properties")]
    public Locators locators;
    public Trap leftBulbChanneled, leftBulbGrow, leftBulbShrink;
    public Trap rightBulbChanneled, rightBulbGrow, rightBulbShrink;
    public Trap headLightBeamsTrap;

    [ReadOnly] public GameObject mainMesh;
    [ReadOnly] public GameObject crystalMesh;
    [ReadOnly] public GameObject crystalDestructionMesh;

    private NaturalWeapon rollWep;

    private Coroutine sweepCoroutine;

    //Mud Queen
    private GameObject mudballPrefab, minimudPrefab;
    /// <summary>
    /// Agent values cached in Start and restored after a roll changes them.
    /// </summary>
    private float normalSpeed, normalAngSpeed, normalAccel;

    /// <summary>
    /// Whether each side's channel trap has fired since the bulbs were last hidden.
    /// </summary>
    private bool leftRooted = false, rightRooted = false;
    /// <summary>
    /// Static, so one value is shared by every instance; BulbChanneled sets it and DoAttack clears
    /// it.
    /// </summary>
    public static bool flourished = false;
    /// <summary>
    /// Depth of nested DoAttack calls, reset to zero before each attack started from DoAggress.
    /// </summary>
    private int attackRecursions = 0;

    /// <summary>
    /// Last frame's forward, compared in Update to measure turning.
    /// </summary>
    private Vector3 previousFwd;
    #endregion

    #region Properties
    
    [Tooltip("Melee attack range")]
    [Range(5f, 50f)]
    public float attackRange = 40f;

    [Tooltip("Melee attack angle cone")]
    [Range(5f, 90f)]
    public float attackAngle = 30f;

    #endregion 

    #region MonoBehaviours

    protected override void Start() {
        base.Start();

        // The roll weapon is found by child name and stays off until a curl or roll.
        rollWep = transform.FindChild("RollWeapon").GetComponent<NaturalWeapon>();
        rollWep.Disable();

        mudballPrefab = Resources.Load<GameObject>("MudBall");
        minimudPrefab = Resources.Load<GameObject>("Enemy-Mudsquirt");
        normalSpeed = nav.speed;
        normalAngSpeed = nav.angularSpeed;
        normalAccel = nav.acceleration;
    }

    #endregion

    #region BaseBossScript functions

    public override void BeginAwaken() {
        sound.Play("Wake");
        base.BeginAwaken();
    }

    protected override void Woken() {
        base.Woken();
        StartCoroutine(DoAggress());
    }

    #endregion

    #region Private voids

    [UsedImplicitly]
    private void IntroEnd() {
        Woken();
    }

    protected override void ShowName() {
        base.ShowName();
        sound.Play("Roar");
    }

    private void Update() {

        // Both parameters are damped over 1 second; Turning is the signed angle turned since last
        // frame, multiplied by 10.
        anim.SetFloat("Speed", nav.velocity.magnitude, 1f, Time.deltaTime);

        anim.SetFloat("Turning", AngleSignedDeg(previousFwd, fwd, Vector3.up) * 10, 1f, Time.deltaTime);
        previousFwd = fwd;
    }
    
    #endregion

    #region IEnumerators
    
    IEnumerator DoAggress() {
        if (debugThis) { Debug.Log("DoAggress"); }
        nav.speed = normalSpeed;
        nav.angularSpeed = normalAngSpeed;
        nav.acceleration = normalAccel;

        DisableHearts();    
        
        float spitTimer = 0;
        // Loops while the player is at any positive distance, re-targeting the player on each
        // pass.
        while (distanceToPlayer > 0) {
            nav.Resume();
            nav.SetDestination(Player.instance.pos);

            if (distanceToPlayer < attackRange && angleToPlayer < attackAngle) {
                attackRecursions = 0;
                // Integer Range(0,2) gives 0 or 1, so slam and sweep are equally likely.
                if (Random.Range(0,2) == 0) {
                    yield return StartCoroutine(DoAttack());
                }
                else {
                    yield return StartCoroutine(DoSweepAttack());
                }
            }

            // Starts at zero, so the first pass spits at once; after that it waits a random 1 to 5
            // seconds, counted only on loop passes, not during attacks.
            spitTimer -= Time.deltaTime;
            if (spitTimer <= 0) {
                spitTimer = Random.Range(1f, 5f);
                yield return StartCoroutine(SpitMudball());
            }
            
            yield return null;
        }

    }

    IEnumerator DoAttack() {
        if (debugThis) { Debug.Log("DoSlamAttack"); }
        nav.Stop();
        EnableHearts();

        attackRecursions += 1;

        anim.SetTrigger("Attack");
        
        // Clears the other queued triggers so a stale one cannot fire after this clip.
        anim.ResetTrigger("SweepAttack");
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Default");

        yield return new WaitForSeconds(4f);
        
        float t = 0;
        // A bulb channeled before this point opens the stun window; without it the slam goes
        // straight to the recovery below.
        if (flourished) {
            flourished = false;
            
            //Stop here until she has been vulnerable for max duration
            float stunTime;
            // The deepest slam holds for 20 seconds, shallower ones for 10.
            if (attackRecursions == 3) {
                stunTime = 20f;
            }
            else {
                stunTime = 10f;
            }

            // Example: slam 1 is channeled with the player in range, so slam 2 starts; channeled
            // again, slam 3 waits up to 20 seconds for the hearts to reach their threshold. Slam 3
            // then advances the stage, spawns squirts and returns at depth 2. Slam 2 falls
            // through, and slam 1 plays Default and waits 1.5 seconds, leaving the count at zero.
            while (t < stunTime) {
                t += Time.deltaTime;
                //Do all the attacks, make her come down from the wall
                if (attackRecursions < 3 && distanceToPlayer < attackRange) {
                    yield return StartCoroutine(DoAttack());
                    break;
                }
                //If smashed the crystal, check if she shoud die or enter the squirt spawning phase.
                else if (attackRecursions == 3 && healthAtThreshold) {
                    break;
                }

                yield return null;
            }
        }

        // Only the deepest slam checks for death or a stage advance.
        if (attackRecursions == 3) {
            if (heartHealth <= 0) {
                CamRig.Shake(5f, 5f);
                Die();
                yield break;
            }
            if (healthAtThreshold) {
                AdvanceStage();
                anim.SetTrigger("Default");
                yield return StartCoroutine(DoSpawnSquirts());
                attackRecursions -= 1;
                yield break;
            }
        }

        // Only the outermost slam returns the animator to Default and pauses before the chase
        // resumes.
        if (attackRecursions == 1) {
            anim.SetTrigger("Default");
            yield return new WaitForSeconds(1.5f);
        }

        // Restores the count for the caller; the stage advance above restores it itself, and Die
        // stops every coroutine.
        attackRecursions -= 1;
    }

    IEnumerator DoSweepAttack() {
        if (debugThis) { Debug.Log("DoSweepAttack"); }
        nav.Stop();

        anim.SetTrigger("SweepAttack");

        anim.ResetTrigger("Attack");
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Default");

        // Waits out the sweep clip; rocks come from SpawnSweepRock and StopSweepRock.
        yield return new WaitForSeconds(6.6f);
    }

    IEnumerator SweepRockSpawner() {
        sound.Play("Sweep");
        float maxDuration = 3f;
        // Each pass emits a rock at the left hand and waits 0.03 seconds, subtracting one frame's
        // deltaTime from the 3-second budget.
        while (maxDuration >= 0f) {
            maxDuration -= Time.deltaTime;
            SparklerManager.Emit("MudRockAttack", locators.lHand.position, locators.lHand.rotation);
            yield return new WaitForSeconds(0.03f);
        }
        yield return null;
    }

    IEnumerator SpitMudball() {
        if (debugThis) { Debug.Log("SpitMudballAttack"); }
        
        anim.SetTrigger("Shoot");

        anim.ResetTrigger("Attack");
        anim.ResetTrigger("SweepAttack");
        anim.ResetTrigger("Default");

        // Only triggers the clip and waits; SpitCallback instantiates the mudballs.
        yield return new WaitForSeconds(2f);
    }

    [UsedImplicitly]
    private void SpitCallback() {
        sound.Play("Spit");
        CamRig.Shake(1, 1);
        // One mudball from the head along the boss's rotation, then six more initialised with
        // true.
        GameObject mudball = Instantiate(mudballPrefab, locators.head.position, rot) as GameObject;
        mudball.GetComponent<MudQueenBulletScript>().Init(false);
        
        //Side bullets
        for (int i = 0; i < 6; i++) {
            mudball = Instantiate(mudballPrefab, locators.head.position, rot) as GameObject;
            mudball.GetComponent<MudQueenBulletScript>().Init(true);
        }
    }

    IEnumerator DoSpawnSquirts() {
        if (debugThis) { Debug.Log("DoSpawnSquirts"); }
        DisableHearts();
        nav.Stop();
        anim.SetTrigger("Curl");
        sound.Play("Roar");
        rollWep.Enable();
        SparklerManager.Emit("MudBallSpawn", pos);

        yield return new WaitForSeconds(3f);

        // Spawns stage times five minions, one every 0.1 seconds, so 10 at stage 2; each is placed
        // from a random point within 50 units of the world origin, passed through Flatten.
        for (int i = 0; i < (stage * 5); i++) {
            Vector3 spawnPos = Flatten(Random.insideUnitSphere * 50);
            Instantiate(minimudPrefab, spawnPos, Quaternion.identity);
            SparklerManager.Emit("GroundSpawnDust", spawnPos, 15);
            SparklerManager.Emit("GroundSpawnDustFlick", spawnPos, 15);
            yield return new WaitForSeconds(0.1f);
        }

        float t = 0f;
        // Waits until every minion is gone and at least 5 seconds have passed, holding Speed at
        // zero.
        while (MudsquirtScript.minimuds.Count > 0 || t < 5f) {
            anim.SetFloat("Speed", 0);
            t += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(DoRoll());
    }

    IEnumerator DoRoll() {
        if (debugThis) { Debug.Log("DoRoll"); }

        anim.ResetTrigger("Attack");
        anim.ResetTrigger("SweepAttack");
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Default");

        yield return new WaitForSeconds(1f);
        sound.Play("Roll");
        rollWep.Enable();
        // Braking off keeps full speed through the destination; speed, turn rate and acceleration
        // scale with stage, e.g. 40, 100 and 20 at stage 2.
        nav.autoBraking = false;
        nav.speed = 20 * stage;
        nav.angularSpeed =50 * stage;
        nav.acceleration = 10 * stage;
        nav.Resume();

        float rollDuration = 10;
        // Ten seconds of chasing, re-targeting the player every frame.
        while (rollDuration > 0) {
            CamRig.Shake(0.15f, 0.25f);
            rollDuration -= Time.deltaTime;
            nav.SetDestination(Player.instance.pos); 
            yield return null;
        } 

        // Restores the values cached in Start and zeroes velocity so the stop is immediate.
        nav.autoBraking = true;
        nav.speed = normalSpeed;
        nav.angularSpeed = normalAngSpeed;
        nav.acceleration = normalAccel;
        nav.Stop();
        nav.velocity = Vector3.zero;
        rollWep.Disable();        
        anim.SetTrigger("Curl");
        sound.Stop("Roll");
        SparklerManager.Emit("MudBallSpawn", pos);

        yield return new WaitForSeconds(3f);
    }

    protected override void Die() {        
        base.Die();
        HideBulbs();

        sound.Play("Roar");
        sound.Play("Hurt");
        sound.Play("Petrify");
        nav.Stop();
        nav.velocity = Vector3.zero;

        StartCoroutine(FadeToClay());

        anim.SetLayerWeight(1, 0);
    }
    
    IEnumerator FadeToClay() {
        float numToZero = 1f, numToOne = 0f ;
        yield return new WaitForSeconds(4.5f);
        sound.Play("WeakRoar");

        // Loops on material 0's current value while material 1 rises and materials 0 and 2 fall by
        // 0.65 per second; starting from 1, that reaches zero in about 1.5 seconds.
        while (mainMesh.GetComponent<SkinnedMeshRenderer>().materials[0].GetFloat("_DRange") > 0f) {
            numToOne += Time.deltaTime * 0.65f;
            numToZero -= Time.deltaTime * 0.65f;

            mainMesh.GetComponent<SkinnedMeshRenderer>().materials[1].SetFloat("_DRange", numToOne);            
            mainMesh.GetComponent<SkinnedMeshRenderer>().materials[0].SetFloat("_DRange", numToZero);
            mainMesh.GetComponent<SkinnedMeshRenderer>().materials[2].SetFloat("_DRange", numToZero);

            yield return null;
        }
        yield return null;
    }

    #endregion
    
    #region Public voids

    public void ForceDie() {
        Die();
    }

    /*-- Anim Events --*/
    
    [UsedImplicitly]
    private void LeftHandAttack() {
        sound.Play("Slam");
        leftBulbGrow.Activate();
        SparklerManager.Emit("RingAttack", locators.lHand.position.Flat() + Vector3.up * 0.5f);
        CamRig.Shake(4f, 3f);
    }
    
    [UsedImplicitly]
    private void RightHandAttack() {
        sound.Play("Slam");
        rightBulbGrow.Activate();
        SparklerManager.Emit("RingAttack", locators.rHand.position.Flat() + Vector3.up * 0.5f);
        CamRig.Shake(4f, 3f);
    }
    
    [UsedImplicitly]
    private void HeadAttack() {
        sound.Play("Slam");
        EnableHearts();
        SparklerManager.Emit("RingAttack", locators.head.position.Flat() + Vector3.up * 0.5f);
        CamRig.Shake(4f, 3f);
    }

    [UsedImplicitly]
    private void SpawnSweepRock() {
        // Ignores repeat calls while a spawner handle is stored; a spawner that finished by itself
        // still blocks a new one until StopSweepRock clears the handle.
        if (sweepCoroutine == null) {
            sweepCoroutine = StartCoroutine(SweepRockSpawner());
        }
    }

    [UsedImplicitly]
    private void StopSweepRock() {
        StopCoroutine(sweepCoroutine);
        sweepCoroutine = null;
    }

    [UsedImplicitly]
    private void MudBallVFX() {
        SparklerManager.Emit("MudBallSpawn", pos, Vector3.up);
    }

    [UsedImplicitly]
    private void SwapCrystal() {
        sound.Play("CrystalBreak");
        CamRig.Shake(2f, 1f);
        crystalMesh.SetActive(false);
        // Detached before being shown, so the broken pieces no longer follow the boss.
        crystalDestructionMesh.transform.parent = null;
        crystalDestructionMesh.SetActive(true);
    }

    [UsedImplicitly]
    private void FireBeams() {
        headLightBeamsTrap.Activate();
    }

    [UsedImplicitly]
    private void HideBulbs() {
        if (debugThis) {
            Debug.Log("Hide bulbs anim event fired.");
        }
        // Shrinks only bulbs whose grow trap component is enabled, then clears the rooted flags so
        // each bulb can be channeled again.
        if (leftBulbGrow.enabled) {
            leftBulbShrink.Activate();
        }
        if (rightBulbGrow.enabled) {
            rightBulbShrink.Activate();
        }
        leftRooted = rightRooted = false;
    }
    
    public override void HitHeart(int damage) {
        // Flinches only while awake; the sound and damage apply either way.
        if (awake) {
            anim.SetTrigger("Flinch");
        }

        sound.Play("Hurt");
        base.HitHeart(damage);
    }

    public void BulbChanneled(int handIndex) {
        // 0 is the left bulb and 1 the right; nothing happens unless that side's grow trap is
        // enabled. The channel trap fires once per rooting, but every valid call sets flourished.
        switch (handIndex) {
            case 0:
                if (leftBulbGrow.enabled) {
                    if (!leftRooted) {
                        leftBulbChanneled.Activate();
                        leftRooted = true;
                    }
                    flourished = true;
                }
                break;
            case 1:
                if (rightBulbGrow.enabled) {
                    if (!rightRooted) {
                        rightBulbChanneled.Activate();
                        rightRooted = true;
                    }
                    flourished = true;
                }
                break;
            default:
                Debug.Log("This bulb is not configured to channel the mud boss correctly.");
                break;
        }
    }

    /*-- Animation Events End --*/
    
    #endregion

    [System.Serializable]
    public class Locators {
        /// <summary>
        /// Spawn and effect points used by the spit, sweep and slam methods.
        /// </summary>
        public Transform lHand, rHand, head;
    }
}
