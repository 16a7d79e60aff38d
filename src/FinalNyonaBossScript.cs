/*
 * Runs a two-form final boss through Unity coroutines. Start loads the projectile prefab, hides
 * the flare and the vulnerable and swoop colliders, then branches on pick: the emperor form idles,
 * and the nyona form calls BeginAwaken, which also wakes the emperor. Once Woken, the nyona form
 * keeps looping DoAggress, which plays one of three random attack sequences built from the shot,
 * vine, lightning, whiplash, bomb and fly steps below. DoVulnerable runs a hurt window that
 * shrinks with stage, then advances the stage or fires that stage's trap, and then dies or goes
 * back to attacking. Animation events set spinSpeed and facePlayer, which Update and LateUpdate
 * read every frame.
 */
using System.Collections;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Boss that cycles random attack patterns, and opens a timed hurt window when the crystals are
/// all broken; as the emperor pick it only idles.
/// </summary>
public class FinalNyonaBossScript : BaseFinalBossScript
{
    [Header("= Nyona Properties")]
    public Transform shootLoc;
    public Transform rootLoc;
    public WhiplashScript whiplashPrefab;
    public Transform[] swoopColliders;
    public Transform vulnerableColliders;
    public Transform chargeUpFlare;


    private GameObject shotPrefab;
    private float spinSpeed;
    private bool facePlayer;

    protected override void Start()
    {
        base.Start();
        
        shotPrefab = Resources.Load<GameObject>("NyonaProjectile");

        chargeUpFlare.gameObject.SetActive(false);
        vulnerableColliders.gameObject.SetActive(false);
        
        foreach (Transform swoopTransform in swoopColliders)
        {
            swoopTransform.gameObject.SetActive(false);
        }

        switch (pick)
        {
            case FinalBossPick.emperor:
                StartCoroutine(DoPassive());
                break;
            case FinalBossPick.nyona:
                BeginAwaken();
                break;
        }
    }

    private void Update()
    {
        // Spins around the object's own up axis at 5 degrees per second per unit of spinSpeed, in
        // the negative direction; SpinFast (5) gives 25 degrees per second and SpinOff (0) stops
        // it.
        transform.Rotate(Vector3.up * Time.deltaTime * -5.0f * spinSpeed);
    }

    /// <summary>
    /// This runs after the Animator has posed the bones for the frame, so the yaw written here
    /// replaces any yaw the current animation set on rootLoc.
    /// </summary>
    private void LateUpdate()
    {
        if (facePlayer)
        {
            // Only the yaw is replaced; the animated pitch and roll in x and z are kept.
            Vector3 euler = rootLoc.localEulerAngles;
            // The yaw towards the player, in the space rootLoc's angles are given in.
            Vector3 toPlayer = rootLoc.parent.InverseTransformDirection(Player.instance.pos - rootLoc.position);
            // Atan2(x, z) gives 0 when the player is straight along the parent's +z. For toPlayer
            // (1, 0, 1) it gives 45 degrees.
            euler.y = Mathf.Atan2(toPlayer.x, toPlayer.z) * Mathf.Rad2Deg;
            rootLoc.localEulerAngles = euler;
        }
    }

    public override void BeginAwaken()
    {
        // Any pick other than emperor is forced to nyona here. Stage advances and the emperor is
        // woken only on this path.
        if (pick != FinalBossPick.emperor)
        {
            pick = FinalBossPick.nyona;
            AdvanceStage();
            emperor.BeginAwaken();
        }
        sound.Play("Whoosh");
        sound.Play("MoveLoop");
        
        DisableHearts();

        base.BeginAwaken();
    }

    /// <summary>
    /// Sets awake directly without calling base.Woken, then starts the coroutine for the current
    /// pick.
    /// </summary>
    protected override void Woken()
    {
        awake = true;
        if (pick == FinalBossPick.nyona)
            StartCoroutine(DoAggress());
        else
            StartCoroutine(DoPassive());
    }

    IEnumerator DoPassive()
    {
        if (debugThis) Debug.Log("Nyona Passive", this);
        
        // Hearts stay off, so the passive form can't take heart damage. Nothing runs after the
        // five-second wait.
        DisableHearts();
        anim.SetTrigger("Default");
        
        yield return new WaitForSeconds(5.0f);
    }
    
    IEnumerator DoAggress()
    {
        if (debugThis) Debug.Log("Nyona Aggressing", this);
        
        anim.SetTrigger("Default");
        yield return new WaitForSeconds(2.0f);
        
        // The integer Random.Range excludes its upper bound, so this yields 0, 1 or 2 and each
        // pattern is equally likely.
        switch (Random.Range(0, 3))
        {
            case 0:
                yield return StartCoroutine(AttackPattern1());
                break;
            case 1:
                yield return StartCoroutine(AttackPattern2());
                break;
            case 2:
                yield return StartCoroutine(AttackPattern3());
                break;
        }
        
        // Repeats by starting a new copy of itself rather than looping. The method has no exit
        // condition of its own.
        StartCoroutine(DoAggress());
    }

    protected override IEnumerator DoVulnerable()
    {
        if (debugThis) Debug.Log("Nyona Vulnerable", this);
        
        chargeUpFlare.gameObject.SetActive(false);
        // Clears queued Default and Flinch triggers so they can't cut into the crash animation
        // that follows.
        anim.ResetTrigger("Default");
        anim.ResetTrigger("Flinch");
        
        yield return new WaitForSeconds(1.0f);
        anim.CrossFade("BOSSFIGHT_CRASH", 0.2f);
        yield return new WaitForSeconds(2.0f);
        
        EnableHearts();
        vulnerableColliders.gameObject.SetActive(true);
        nowVulnerableTrap.Activate();

        // The window shrinks by two seconds per stage. With a defaultVulnerableTime of 10 at stage
        // 2, it lasts 6 seconds unless healthAtThreshold ends it sooner.
        float t = defaultVulnerableTime - stage * 2;
        while (t > 0 && !healthAtThreshold)
        {
            t -= Time.deltaTime;
            yield return null;
        }
        
        // Hearts and colliders are turned off on both exits from the window. The leftover Flinch
        // trigger from hits is cleared so it can't fire later.
        DisableHearts();
        vulnerableColliders.gameObject.SetActive(false);
        anim.ResetTrigger("Flinch");

        if (healthAtThreshold)
        {
            if (debugThis) Debug.Log("Nyona Advancing Stage");
            AdvanceStage();
        }
        else
        {
            
            // Reached only when the window ran out before the threshold. Each of stages 1 to 3
            // fires its own trap, and any other stage only logs.
            if (stage == 1)
            {
                stageOneActivate.Activate();
                if (debugThis) Debug.Log("Stage 1 ONE 1 firing");
            }
            
            else if (stage == 2)
            {
                stageTwoActivate.Activate();
                if (debugThis) Debug.Log("Stage 2 TWO 2 firing");
            }
            
            else if (stage == 3)
            {
                stageThreeActivate.Activate();
                if (debugThis) Debug.Log("Stage 3 Three 3 firing");
            }
            
            else
                Debug.Log("Boss is beyond stages.");
        }

        // Checked after either branch, so a killing blow dies here even if the stage has just
        // advanced. Otherwise the boss pauses five seconds and resumes attacking.
        if (heartHealth <= 0)
        {
            CamRig.Shake(5.0f, 5.0f);
            Die();
        }
        else
        {
            anim.SetTrigger("Default");
            yield return new WaitForSeconds(5.0f);
            StartCoroutine(DoAggress());
        }
    }

    /// <summary>
    /// Each step waits for the previous one to finish, because each StartCoroutine is yielded.
    /// HomingShots(5) alone takes 5 × 1.3 + 1.5 = 8 seconds.
    /// </summary>
    IEnumerator AttackPattern1()
    {
        yield return StartCoroutine(HomingShots(5));
        yield return StartCoroutine(TracingShots(3));
        yield return StartCoroutine(ShotgunBlast(20));
        yield return StartCoroutine(GroundVines(6));
        yield return StartCoroutine(SummonWhiplashes(3));
        yield return StartCoroutine(Fly());
        yield return StartCoroutine(BombingRun(6));
        yield return StartCoroutine(HomingShots(5));
        yield return StartCoroutine(LightningBolt(8));
    }
    
    IEnumerator AttackPattern2()
    {
        yield return StartCoroutine(ShotgunBlast(20));
        yield return StartCoroutine(GroundVines(6));
        yield return StartCoroutine(SummonWhiplashes(3));
        yield return StartCoroutine(HomingShots(5));
        yield return StartCoroutine(Fly());
        yield return StartCoroutine(LightningBolt(8));
        yield return StartCoroutine(TracingShots(3));
        yield return StartCoroutine(BombingRun(6));
        yield return StartCoroutine(HomingShots(5));
        yield return StartCoroutine(GroundVines(6));
        yield return StartCoroutine(HomingShots(5));
    }
    
    IEnumerator AttackPattern3()
    {
        yield return StartCoroutine(SummonWhiplashes(3));
        yield return StartCoroutine(BombingRun(6));
        yield return StartCoroutine(HomingShots(8));
        yield return StartCoroutine(GroundVines(10));
        yield return StartCoroutine(SummonWhiplashes(2));
        yield return StartCoroutine(HomingShots(5));
        yield return StartCoroutine(LightningBolt(6));
        yield return StartCoroutine(ShotgunBlast(30));
    }
    
    /// <summary>
    /// Fires eight rounds of five homing shots in a row, one round after another.
    /// </summary>
    IEnumerator DebugPattern()
    {
        Debug.Log("Nyona is doing her debug pattern, don't forget to switch this back before committing ;)");
        int i = 0;
        while (i < 8)
        {
            yield return StartCoroutine(HomingShots(5));
            i++;
        }
        
    }
    
    IEnumerator HomingShots(int num)
    {
        if (debugThis) Debug.Log("HomingShots " + num, this);
        
        anim.CrossFade("BOSSFIGHT_PEW_PEW", 0.2f);
        chargeUpFlare.gameObject.SetActive(true);
        
        // One shot every 1.3 seconds; num 5 spreads its shots over 6.5 seconds before the flare
        // goes off.
        while (num > 0)
        {
            BossTrackingShot shot = (Instantiate(shotPrefab, shootLoc.position, rot) as GameObject).GetComponent<BossTrackingShot>();
            // The first argument grows by 2 per stage, 25 at stage 0 and 29 at stage 2. The second
            // is 0 at stage 0 and rises by 1 per stage.
            shot.Init(25 + 2 * stage, 1 * stage, 0.3f);
            sound.Play("SmallShot");
            yield return new WaitForSeconds(1.3f);
            num--;
        }
        
        chargeUpFlare.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
    }
    
    IEnumerator TracingShots(int num)
    {
        if (debugThis) Debug.Log("TracingShots " + num, this);
        
        chargeUpFlare.gameObject.SetActive(true);
        anim.CrossFade("BOSSFIGHT_PEW_HOMING", 0.2f);
        
        // A quick burst: with num 3, all shots leave within about 0.33 seconds, passing 0 for the
        // second and third Init arguments.
        while (num > 0)
        {
            BossTrackingShot shot = (Instantiate(shotPrefab, shootLoc.position, rot) as GameObject).GetComponent<BossTrackingShot>();
            shot.Init(40 + 2 * stage, 0.0f, 0.0f);
            sound.Play("SmallShot");
            yield return new WaitForSeconds(0.11f);
            num--;
        }
        
        chargeUpFlare.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.0f);
    }
    
    IEnumerator ShotgunBlast(int num)
    {
        if (debugThis) Debug.Log("ShotgunBlast " + num, this);
        
        anim.CrossFade("BOSSFIGHT_SHOTGUN", 0.2f);
        chargeUpFlare.gameObject.SetActive(true);
        // Waits 3.15 seconds of wind-up before firing.
        yield return new WaitForSeconds(3.15f);
        sound.Play("BigShot");
        
        // Every shot is spawned in the same frame from the same point, with a single BigShot sound
        // for the whole blast.
        while (num > 0)
        {
            BossTrackingShot shot = (Instantiate(shotPrefab, shootLoc.position, rot) as GameObject).GetComponent<BossTrackingShot>();
            shot.Init(16 + 2 * stage, 0.0f, 0.5f);
            num--;
        }
        
        chargeUpFlare.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.0f);
    }
    
    IEnumerator GroundVines(int num)
    {
        if (debugThis) Debug.Log("GroundVines " + num, this);
        
        anim.CrossFade("BOSSFIGHT_TARGETEDVINE", 0.2f);
        sound.Play("LaughVO");

        while (num > 0)
        {
            // Aims where the player will be one frame ahead, from forward direction times
            // adjustedSpeed times deltaTime. The height is pinned to 1.
            Vector3 targetPos = Player.instance.pos + Player.instance.fwd * Player.instance.adjustedSpeed * Time.deltaTime;
            targetPos.y = 1.0f;
            // The target is fixed for the whole iteration, so three dust warnings over one second
            // come before the spike. Each vine takes 1.2 seconds, so six vines take 7.2 seconds
            // plus the final second.
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            CamRig.Shake(0.5f, 0.5f);
            yield return new WaitForSeconds(0.25f);
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.25f);
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.5f);
            SparklerManager.Emit("BrambleSpike", targetPos);
            yield return new WaitForSeconds(0.2f);
            num--;
        }
        
        yield return new WaitForSeconds(1.0f);
    }

    IEnumerator SwoopAttack()
    {
        if (debugThis) Debug.Log("Swoop ", this);
        
        anim.CrossFade("BOSSFIGHT_SWEEP", 0.2f);
        sound.Play("Whoosh");

        // The swoop colliders are active for twelve seconds, then off for a two-second tail.
        if (swoopColliders.Length > 0)
        {
            foreach (Transform swoopTransform in swoopColliders)
            {
                swoopTransform.gameObject.SetActive(true);
            }
        }

        yield return new WaitForSeconds(12);

        if (swoopColliders.Length > 0)
        {
            foreach (Transform swoopTransform in swoopColliders)
            {
                swoopTransform.gameObject.SetActive(false);
            }
        }
        
        yield return new WaitForSeconds(2);
    }
    
    IEnumerator LightningBolt(int num)
    {
        if (debugThis) Debug.Log("Lightning Attack " + num, this);
        
        anim.CrossFade("BOSSFIGHT_TARGETEDVINE", 0.2f);
        sound.Play("LaughVO");

        // Reuses the vine animation, but each bolt strikes the predicted spot at once with no dust
        // warning, 0.3 seconds apart. Eight bolts take 2.4 seconds.
        while (num > 0)
        {
            Vector3 targetPos = Player.instance.pos + Player.instance.fwd * Player.instance.adjustedSpeed * Time.deltaTime;
            SparklerManager.Emit("LightningAttack", targetPos);
            yield return new WaitForSeconds(0.3f);
            num--;
        }
        
        yield return new WaitForSeconds(1.0f);
    }
    
    IEnumerator SummonWhiplashes(int num)
    {
        if (debugThis) Debug.Log("SummonWhiplashes " + num, this);
        
        anim.CrossFade("BOSSFIGHT_SUMMONWHIPLASH", 0.2f);
        sound.Play("LaughVO");
        
        while (num > 0)
        {
            // Picks a random point up to 20 units around the parent's position and places it at
            // height 0.5, independent of where the player is.
            Vector3 targetPos = (transform.parent.position + Random.insideUnitSphere.Flat() * 20);
            targetPos.y = 0.5f;
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.25f);
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.25f);
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.25f);
            // The whiplash appears after 0.75 seconds of dust warnings. Each one takes 1.35
            // seconds in all.
            Instantiate(whiplashPrefab, targetPos, Quaternion.identity);
            SparklerManager.Emit("HitFlash", targetPos);
            SparklerManager.Emit("GroundSpawnDust", targetPos, Vector3.up);
            yield return new WaitForSeconds(0.6f);
            num--;
        }
        
        yield return new WaitForSeconds(1.0f);
    }
    
    IEnumerator BombingRun(int num)
    {
        if (debugThis) Debug.Log("BombingRun " + num, this);
        
        anim.CrossFade("BOSSFIGHT_BOMBRUN", 0.2f);
        
        // A five-second lead-in, then one bomb every 0.3 seconds at shootLoc.
        yield return new WaitForSeconds(5.0f);
        while (num > 0)
        {
            SparklerManager.Emit("PlantBomb", shootLoc.position);
            yield return new WaitForSeconds(0.3f);
            num--;
        }
        
        yield return new WaitForSeconds(2.0f);
    }

    IEnumerator Fly()
    {
        if (debugThis) Debug.Log("Fly", this);
        // Only switches off the flare, plays the animation and waits nine seconds. This method
        // itself moves nothing.
        chargeUpFlare.gameObject.SetActive(false);
        
        anim.CrossFade("BOSSFIGHT_FLY1", 0.2f);
        sound.Play("Whoosh");
        yield return new WaitForSeconds(9.0f);
    }

    public override void HitHeart(int damage)
    {
        sound.Play("HurtVO");

        // The Flinch trigger set here is cleared when the vulnerable window closes, so it can't
        // play after hits stop.
        anim.SetTrigger("Flinch");
        
        base.HitHeart(damage);
    }

    //Animation events
    public void Whoosh()
    {
        sound.Play("Whoosh");
    }
    
    public void Slam()
    {
        sound.Play("HitGround");
        sound.Play("HurtVO");
    }
    
    public void HurtSound()
    {
        sound.Play("HurtVO");
    }
    
    /// <summary>
    /// Animation event methods are called by name from clips, which is why they carry
    /// UsedImplicitly.
    /// </summary>
    [UsedImplicitly] void SpinOn()
    {
        spinSpeed = 1.0f;
    }

    [UsedImplicitly] void SpinOff()
    {
        spinSpeed = 0.0f;
    }
    
    [UsedImplicitly] void SpinFast()
    {
        spinSpeed = 5.0f;
    }
    
    [UsedImplicitly] void FacePlayerOn()
    {
        facePlayer = true;
    }
    
    [UsedImplicitly] void FacePlayerOff()
    {
        facePlayer = false;
    }
}
