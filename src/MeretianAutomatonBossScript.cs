/*
 * Runs a rotating automaton boss from one looping Idle coroutine. Idle turns the parent transform
 * toward the player, then picks fire breath, a spinning side swing or repeated down swings. Each
 * attack coroutine polls the shared interrupt flag every frame. HitWeakSpot raises that flag, the
 * attack jumps to its cleanup section, and Idle then plays HitEye, which clears it. Once weak-spot
 * health reaches zero, DoVulnerable exposes the hearts until their threshold is met or time runs
 * out, then kills the boss, advances its stage or resumes.
 */
using UnityEngine;
using System.Collections;
using SolriVia;

[RequireComponent(typeof(Animator))]
public class MeretianAutomatonBossScript : BaseBossScript {

    #region Variables

    [Header("= Automaton Properties")]
    public ParticleSystem fireBreathPS;
    /// <summary>
    /// Emission module handles fetched once in Start; toggling their enabled flag switches the
    /// matching particle system's emission on or off.
    /// </summary>
    private ParticleSystem.EmissionModule fireBreath;

    public ParticleSystem sparksPS;
    private ParticleSystem.EmissionModule sparks;
    
    public NaturalWeapon fireWep, swordWep;

    public Transform fireConveyor;
    public MeleeWeaponTrail swordTrail;

    [ReadOnly] public Trap bossHurtTrap, shatterCrystalTrap;
    [ReadOnly] public Transform[] bossCrumplePieces;

    private Light fireLight;

    /// <summary>
    /// Set by HitWeakSpot and cleared by HitEye or DoVulnerable; every attack loop checks it once
    /// per frame, so a hit cuts an attack short within one frame.
    /// </summary>
    private bool interrupt = false;

    #endregion

    #region Properties

    /// <summary>
    /// Measured against the parent's forward, because every turn in the coroutines rotates the
    /// parent transform rather than this one.
    /// </summary>
    protected override float angleToPlayer { get { return Vector3.Angle(dirToPlayer, transform.parent.forward); } }

    #endregion

    #region MonoBehaviour

    protected override void Start() {
        base.Start();

        if (swordWep == null || fireBreathPS == null || 
            sparksPS == null || fireWep == null || 
            fireConveyor == null || swordTrail == null) {
            // Debug.Break pauses the editor so a missing inspector reference is noticed at once.
            Debug.LogError("Boss is missing an inspector variable", this);
            Debug.Break();
        }

        // The first Light found on this object or its children serves as the fire glow, kept off
        // until a breath starts.
        fireLight = GetComponentInChildren<Light>();
        fireLight.enabled = false;
        
        fireBreath = fireBreathPS.emission;
        fireBreath.enabled = false;

        sparks = sparksPS.emission;
        sparks.enabled = false;

        swordTrail.enabled = false;

        // Starts with the sword weapon off; EnableWeapon switches it back on with a slam sound and
        // a camera shake.
        DisableWeapon();
    }

    #endregion

    #region BaseBossScript functions

    protected override void Woken() {
        base.Woken();
        StartCoroutine(Idle());
    }

    #endregion

    #region Private voids

    protected override void ShowName() {
        base.ShowName();
        sound.Play("Scream");
    }

    #endregion

    #region IEnumerators

    IEnumerator Idle() {
        if (debugThis) { Debug.Log("Idle"); }

        yield return new WaitForSeconds(2f);
        sound.Play("Move");

        while (true) {
            // Integer overload, so the wait before the next attack is 2, 3 or 4 seconds.
            float attackDelay = Random.Range(2, 5);

            // Keeps turning the parent at 0.9 radians per second until the delay has run out and
            // the player is also within 5 degrees of its forward; an interrupt skips straight to
            // the recovery checks.
            while (attackDelay > 0 || angleToPlayer > 5f) {
                if (debugThis) { Debug.Log("attackDelay: " + attackDelay + " - angleToPlayer: " + angleToPlayer); }
                if (interrupt) {
                    goto bottom;
                }
                attackDelay -= Time.deltaTime;
                transform.parent.forward = Vector3.RotateTowards(transform.parent.forward, dirToPlayer, 0.9f * Time.deltaTime, 0f);
                yield return null;
            }

            // Beyond 35 units the only attack chosen is fire breath.
            if (distanceToPlayer > 35f) {
                yield return StartCoroutine(FireBreath());
            }
            else {       
                // Integer range 0 to 4: 1 breathes fire, 2 is an 8-second side swing, 3 a 3-second
                // one, and 0 or 4 fall to the default down swing, so down swings come up two times
                // in five.
                switch (Random.Range(0, 5)) {
                    case 1:
                        {
                            yield return StartCoroutine(FireBreath());
                            break;
                        }
                    case 2:
                        {
                            yield return StartCoroutine(SideSwing(8f));
                            break;
                        }
                    case 3:
                        {
                            yield return StartCoroutine(SideSwing(3));
                            break;
                        }
                    default:
                        {
                            yield return StartCoroutine(DownSwing());
                            break;
                        }
                }
            }

            // Reached after every attack and after an interrupt; HitEye runs first so the flag is
            // cleared, and a depleted weak spot then leads into the vulnerable phase.
            bottom:

            if (interrupt) {
                yield return StartCoroutine(HitEye());
            }
            if (weakSpotHealth <= 0) {
                yield return StartCoroutine(DoVulnerable());
            }
        }
    }

    IEnumerator DownSwing() {
        if (debugThis) { Debug.Log("DownSwing"); }
        // Two to four slams, each aimed separately.
        int numSwings = Random.Range(2, 5);
        while (numSwings > 0) {
            // Aims to within 1 degree at 1.7 radians per second before each slam, faster than the
            // idle turn.
            while (angleToPlayer > 1f) {
                if (interrupt) {
                    goto bottom;
                }
                transform.parent.forward = Vector3.RotateTowards(transform.parent.forward, dirToPlayer, 1.7f * Time.deltaTime, 0f);
                yield return null;
            }

            numSwings--;
            anim.SetTrigger("DownSwing");
            swordTrail.enabled = true;

            // Two seconds per slam let the animation play out before the next aim.
            float cooldown = 2f;
            while (cooldown > 0) {
                if (interrupt) {
                    goto bottom;
                }
                cooldown -= Time.deltaTime;
                yield return null;
            }
        }

        // Shared exit for finished and interrupted swings, so the trail is switched off on every
        // path.
        bottom:

        swordTrail.enabled = false;
    }

    IEnumerator FireBreath() {
        if (debugThis) { Debug.Log("FireBreath"); }
        
        anim.SetBool("FireBreath", true);

        // Wind-up: for two seconds the parent's right axis turns away from the player, which
        // swings its left side toward them.
        float preDelay = 2f;
        while (preDelay > 0) {
            if (interrupt) {
                goto bottom;
            }
            transform.parent.right = Vector3.RotateTowards(transform.parent.right, -dirToPlayer, 0.3f * Time.deltaTime, 0f);
            preDelay -= Time.deltaTime;
            yield return null;
        }

        // Light, flames, damage weapon and conveyor object switch on together and are all undone
        // at the bottom label.
        fireLight.enabled = true;
        fireBreath.enabled = true;
        fireWep.Enable();
        fireConveyor.gameObject.SetActive(true);
        sound.Play("Scream");
        
        // Five seconds of breath, tracking the player slowly at 0.3 radians per second and shaking
        // the camera each frame.
        float breathTime = 5;
        while (breathTime > 0) {
            if (interrupt) {
                break;
            }
            sound.Play("Scream Loop");
            sound.Play("Fire");
            breathTime -= Time.deltaTime;
            CamRig.Shake(0.1f, 0.1f);
            transform.parent.forward = Vector3.RotateTowards(transform.parent.forward, dirToPlayer, 0.3f * Time.deltaTime, 0f);
            yield return null;
        }

        // An interrupted wind-up jumps here and goes straight to cleanup, before anything above
        // was switched on.
        bottom:

        sound.Stop("Scream Loop");
        sound.Stop("Fire");
        fireLight.enabled = false;
        fireBreath.enabled = false;
        fireWep.Disable();
        fireConveyor.gameObject.SetActive(false);
        anim.SetBool("FireBreath", false);
    }

    IEnumerator SideSwing(float swingTime) {
        if (debugThis) { Debug.Log("SideSwing " + swingTime + " seconds"); }
        // Accumulated spin rate in degrees per second; it stays zero if an interrupt lands before
        // the swing, which also skips the wind-down loop.
        float swingSpeed = 0f;

        float preDelay = 1;
        while (preDelay > 0) {
            if (interrupt) {
                goto bottom;
            }
            // The first second turns the right axis toward the player; the second lets the
            // animation start before the blade goes live.
            transform.parent.right = Vector3.RotateTowards(transform.parent.right, dirToPlayer, 2f * Time.deltaTime, 0f);
            preDelay -= Time.deltaTime;
            yield return null;
        }

        anim.SetBool("SideSwing", true);
        preDelay = 1;
        while (preDelay > 0) {
            if (interrupt) {
                goto bottom;
            }
            preDelay -= Time.deltaTime;
            yield return null;
        }
        
        swordWep.Enable();
        sparks.enabled = true;
        sound.Play("SwordScrape");

        while (swingTime > 0) {
            if (interrupt) {
                break;
            }
            // Spin rate climbs by 26 degrees per second each second: an 8-second swing ends near
            // 208 degrees per second, a 3-second one near 78.
            swingSpeed += Time.deltaTime * 26f;
            swingTime -= Time.deltaTime;        
            transform.parent.Rotate(0f, swingSpeed * Time.deltaTime, 0f);
            yield return null;
        }

        bottom:

        sparks.enabled = false;
        anim.SetBool("SideSwing", false);
        swordWep.Disable();
        sound.Stop("SwordScrape");
        
        // Decelerates by 70 degrees per second each second, so the 8-second swing coasts about 3
        // seconds and the 3-second one about 1.1 seconds; another hit ends the coast early.
        while (swingSpeed > 0f) {
            if (interrupt) {
                break;
            }
            swingSpeed -= Time.deltaTime * 70f;
            transform.parent.Rotate(0f, swingSpeed * Time.deltaTime, 0f);
            yield return null;
        }

        swordTrail.enabled = false;
    }
    
    IEnumerator HitEye() {
        if (debugThis) { Debug.Log("HitEye"); }

        sound.Play("Hurt");
        // Clearing the flag lets the next attack run; a new hit during the 1.5-second flinch ends
        // it early and leaves the flag set, so Idle skips its next wait and flinches again.
        interrupt = false;
        anim.SetTrigger("Flinch");
        float t = 1.5f;
        while (t > 0) {
            if (interrupt) {
                break;
            }
            t -= Time.deltaTime; 
            yield return null;
        }
    }

    IEnumerator DoVulnerable() {
        if (debugThis) { Debug.Log("DoVulnerable"); }

        interrupt = false;
        // Refills the weak spot so the next round needs a full set of hits, then opens the hearts.
        weakSpotHealth = maxWeakSpotHealth;
        SetHeartThreshold();
        anim.SetBool("Vulnerable", true);
        EnableHearts();

        float t = defaultVulnerableTime;
        // Ends when heart damage reaches the threshold set above or after defaultVulnerableTime
        // seconds, whichever comes first.
        while (!healthAtThreshold && t > 0) {
            t -= Time.deltaTime; 
            yield return null;
        }
        
        DisableHearts();

        // The hurt trap fires only if the player is within 20 units when the phase closes.
        if (Vector3.Distance(pos, Player.instance.pos) < 20f) {
            bossHurtTrap.Activate();
        }

        // Death takes precedence over a stage advance, and the weak spots are not reactivated
        // then.
        if (heartHealth <= 0) {
            Die();
            yield break;
        }

        if (healthAtThreshold) {
            sound.Play("Scream");
            AdvanceStage();
        }

        anim.SetBool("Vulnerable", false);

        foreach (BossWeakSpotScript ws in weakSpots) {
            ws.gameObject.SetActive(true);
        }
    }
    
    #endregion

    #region Public voids

    public override void HitWeakSpot(int damage) {
        // Raised before the base handler runs; the running coroutine reacts on its next frame.
        interrupt = true;
        base.HitWeakSpot(damage);
    }

    protected override void Die() {
        sound.Stop("Move");
        base.Die();
    }

    public void ForceDie() {
        Die();
    }

    public override void HitHeart(int damage) {
        base.HitHeart(damage);
        sound.Play("Hurt");
    }

    protected override void EnableWeapon() {
        base.EnableWeapon();
        sound.Play("Slam");
        swordWep.Enable();
        CamRig.Shake(1f, 1f);
    }

    protected override void DisableWeapon() {
        base.DisableWeapon();
        swordWep.Disable();
    }

    public void AssemblyKaChunk() {
        CamRig.Shake(0.4f, 2f);
        sound.Play("Clunk");
    }

    /// <summary>
    /// Disables the animator so it no longer drives the pieces. Each piece then has its colliders
    /// switched off and is detached while keeping its world pose. It gets a rigidbody if it has
    /// none, is blasted outward from 4 units above the boss within a 100-unit radius, and is
    /// destroyed after 10 seconds.
    /// </summary>
    public void FallApart() {
        anim.StopPlayback();
        anim.enabled = false;

        if (bossCrumplePieces.Length != 0) {
            foreach (Transform t in bossCrumplePieces) {
                Collider[] allColliders = t.GetComponents<Collider>();
                foreach (Collider c in allColliders) {
                    c.enabled = false;
                }
                t.SetParent(null, true);
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb == null) {
                    rb = t.gameObject.AddComponent<Rigidbody>();
                }
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.mass = 10;
                rb.angularDrag = 0.2f;
                rb.drag = 0.25f;
                rb.AddExplosionForce(10000f, pos + Vector3.up * 4, 100);
                Destroy(t.gameObject, 10f);
            }
        }
    }

    public void PlaySound(string _sound) {
        sound.Play(_sound);
    }

    public void StopSound(string _sound) {
        sound.Stop(_sound);
    }

    public void ShatterCrystal() {
        sound.Play("CrystalBreak");
        // The crystal sound plays whether or not a shatter trap is assigned.
        if (shatterCrystalTrap != null) {
            shatterCrystalTrap.Activate();
        }
        else {
            Debug.LogWarning("There is no crystal shattering kaboom. Theres supposed to be a crystal shattering trap here.");
        }
    }
    
    #endregion
}
