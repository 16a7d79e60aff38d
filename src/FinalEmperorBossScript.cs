/*
 * Drives the Emperor side of a two-boss final fight whose other side is reached through the base
 * class's nyona field. Start caches the NavMeshAgent's speed and turn rate, hides the shield and
 * laser flares, and awakens at once only when pick is emperor. Once awake on that route, DoAggress
 * loops by starting a fresh copy of itself after each random attack pattern, while Update steers
 * toward the player every frame. Interrupt on the nyona route starts either DoVulnerable, which
 * draws a beam to Nyona and exposes the hearts, or DoStunNyona, which ends in DoImprisoned. Every
 * shield fade goes through shieldFadeRoutine, which is stopped before a new fade starts.
 */
using System;
using System.Collections;
using SolriVia;
using JetBrains.Annotations;
using Rewired;
using UnityEngine;

public class FinalEmperorBossScript : BaseFinalBossScript, IHurtable
{
	[Header("= Emperor Properties")]
	public NewWeapon weapon;
	public Transform handLoc;
    public GameObject eggShield;
    public GameObject laserFlareHand;
    public GameObject laserFlareNyona;
    /// <summary>
    /// Agent speed and angular speed read in Start; attacks that change the agent write these back
    /// when they finish.
    /// </summary>
    private float speed;
    private float rotSpeed;
    /// <summary>
    /// Handle of the running FadeShield coroutine, kept so a later fade can stop it before starting
    /// the opposite one.
    /// </summary>
    private Coroutine shieldFadeRoutine = null;

    protected override void Start()
	{
		base.Start();
        // Cached before any attack changes the agent, so the restore values are the inspector
        // values.
        speed = nav.speed;
        rotSpeed = nav.angularSpeed;

        // Fades the shield tint toward alpha 0 from the start, and the agent stays stopped until
        // an attack resumes it.
        shieldFadeRoutine = StartCoroutine(FadeShield(0));
        nav.Stop();


        laserFlareHand.SetActive(false);
        laserFlareNyona.SetActive(false);

        if (weapon)
		{
			weapon.InitEnemyEquip(handLoc, this, false);
		}

        // On the nyona route Start does nothing more, so this object stays dormant until
        // BeginAwaken or Interrupt is called from elsewhere.
        switch (pick)
        {
            case FinalBossPick.emperor:
                BeginAwaken();
                break;

            case FinalBossPick.nyona:

                break;
        }
    }

	private void Update()
	{
        // The destination is refreshed every frame only on the emperor route, while the Speed
        // parameter follows the agent's real velocity on both routes.
        if (awake && pick == FinalBossPick.emperor)
        {
            nav.SetDestination(Player.instance.pos);     
        }
        anim.SetFloat("Speed", nav.velocity.magnitude);
    }

    public override void HitHeart(int damage)
    {
        // The hurt voice plays before the base class applies the damage.
        sound.Play("HurtVO");
        base.HitHeart(damage);
    }

    /// <summary>
    /// This applies no damage itself and always returns true; it only triggers the CounterAttack
    /// animation.
    /// </summary>
    public bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
    {
        anim.SetTrigger("CounterAttack");
		return true;
    }

    public override void BeginAwaken()
    {
        // If you get hit by emperor
        if (pick != FinalBossPick.nyona)
        {
            // Choosing the emperor route also advances the stage and wakes the other boss.
            pick = FinalBossPick.emperor;
            AdvanceStage();
            nyona.BeginAwaken();
        }

        // The shield is raised with the hearts hidden before the base awaken and Woken run.
        DisableHearts();
        base.BeginAwaken();
        Woken();
    }


	protected override void Woken()
    {
        awake = true;

        if (pick == FinalBossPick.emperor)
        {
            // The earlier fade is stopped first so two fades cannot both write the shield's tint
            // alpha.
            StopCoroutine(shieldFadeRoutine);
            shieldFadeRoutine = StartCoroutine(FadeShield(1));
            // DoAggress restarts itself, so this single call keeps the attack loop going.
            StartCoroutine(DoAggress());
        }
        else
        {
            StartCoroutine(DoImprisoned());
        }
    }


    protected override void Interrupt()
    {
        base.Interrupt();
        if (pick == FinalBossPick.nyona)
        {
            // This is nyona, attack emperor
            if (this == nyona)
            {
                StartCoroutine(DoVulnerable());
            }
            // This is emperor
            else if (this == emperor)
            {
                StartCoroutine(DoStunNyona());
            }
        }
    }

    /// <summary>
    /// Raises the shield, returns the animator to Default and waits five seconds.
    /// </summary>
    private IEnumerator DoPassive()
    {
        if (debugThis) Debug.Log("Emperor Passive", this);
        DisableHearts();
        anim.SetTrigger("Default");
        yield return new WaitForSeconds(5f);
    }


    private IEnumerator DoImprisoned()
    {
        if (debugThis) Debug.Log("Emperor is trapped by Nyona", this);
        SolriVia.SparklerManager.Emit("RootCage", pos);
        // The agent and collider are switched off and the shield hidden; DoStunNyona switches
        // agent and collider back on.
        nav.enabled = false;
        col.enabled = false;
        eggShield.SetActive(false);
        anim.ResetTrigger("Default");
        anim.SetTrigger("Crouch");
        yield return new WaitForSeconds(5f);
    }


    /// <summary>
    /// Timeline: pound at 1 s, slam at 2 s, then four lightning bolts at 0.2 s spacing from 2.9 s
    /// to 3.5 s, a big shake at 6 s and a return to DoImprisoned at 11 s.
    /// </summary>
    protected IEnumerator DoStunNyona()
    {
        if (debugThis) Debug.Log("Emperor StunningNyona", this);
        nav.enabled = true;
        col.enabled = true;

        anim.SetTrigger("GroundPound");
        SolriVia.SparklerManager.Emit("MediumHurtZone", pos);
        yield return new WaitForSeconds(1f);
        CamRig.Shake(1f, 1f);
        sound.Play("Slam");
        yield return new WaitForSeconds(1f);
        anim.SetTrigger("BallistaShot");

        yield return new WaitForSeconds(0.8f);
        // The bolts run from Nyona's shootLoc to a point 1.6 units above the hand, the same point
        // the flare is emitted at.
        SolriVia.SparklerManager.Emit("EmperorSwordFlare", handLoc.position + (Vector3.up*1.6f));
        yield return new WaitForSeconds(0.1f);
        sound.Play("Lightning");
        SolriVia.TwineRenderer.Play("LightningBolt", nyona.shootLoc.position, handLoc.position + (Vector3.up * 1.6f));
        CamRig.Shake(1.5f, 0.8f);

        yield return new WaitForSeconds(0.1f);
        SolriVia.SparklerManager.Emit("EmperorSwordFlare", handLoc.position + (Vector3.up * 1.6f));
        yield return new WaitForSeconds(0.1f);
        sound.Play("Lightning");
        SolriVia.TwineRenderer.Play("LightningBolt", nyona.shootLoc.position, handLoc.position + (Vector3.up * 1.6f));
        CamRig.Shake(1.5f, 0.8f);

        yield return new WaitForSeconds(0.1f);
        SolriVia.SparklerManager.Emit("EmperorSwordFlare", handLoc.position + (Vector3.up * 1.6f));
        yield return new WaitForSeconds(0.1f);
        sound.Play("Lightning");
        SolriVia.TwineRenderer.Play("LightningBolt", nyona.shootLoc.position, handLoc.position + (Vector3.up * 1.6f));
        CamRig.Shake(1.5f, 0.8f);

        // The fourth bolt has no flare before it, only the same 0.2 s gap.
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.1f);
        sound.Play("Lightning");
        SolriVia.TwineRenderer.Play("LightningBolt", nyona.shootLoc.position, handLoc.position + (Vector3.up * 1.6f));
        CamRig.Shake(1.5f, 0.8f);

        yield return new WaitForSeconds(2.5f);
        CamRig.Shake(4f, 1f);

        yield return new WaitForSeconds(5f);
        StartCoroutine(DoImprisoned());
    }


    private IEnumerator DoAggress()
	{
		if (debugThis) Debug.Log("Emperor Aggressing");
		// Resume is needed because every attack pattern ends with ChargeAttack, which stops the
		// agent.
		nav.Resume();

		switch (stage)
		{
			// 1
			case 1:
				// Random.Range with integer bounds excludes the upper bound, so this picks 0, 1 or
				// 2, one case each.
				switch (UnityEngine.Random.Range(0, 3))
				{
					// 1 Ground Slash, High Jump
					case 0:
						yield return StartCoroutine(AttackPattern1());
						break;
					// 2 BallsistaBarrage
					case 1:
						yield return StartCoroutine(AttackPattern2());
						break;
					// 3 BallsistaBarrage, Explosive, bolt
					case 2:
						yield return StartCoroutine(AttackPattern3());
						break;
				}
				break;
			// 2
			case 2:
				switch (UnityEngine.Random.Range(0, 3))
                {
					// 1 Ground Pound, Arcshockwave
					case 0:
						yield return StartCoroutine(AttackPattern1());
						break;
					// 2 Ballista Circle
					case 1:
						yield return StartCoroutine(AttackPattern2());
						break;
					// 3 BallsistaBarrage, Explosive, bolt
					case 2:
						yield return StartCoroutine(AttackPattern3());
						break;
				}
				break;
			// 3
			case 3:
				switch (UnityEngine.Random.Range(0, 3))
				{
					// 1 same 
					case 0:
						yield return StartCoroutine(AttackPattern1());
						break;
					// 2 same
					case 1:
						yield return StartCoroutine(AttackPattern2());
						break;
					// 3 same 
					case 2:
						yield return StartCoroutine(AttackPattern3());
						break;
				}
				break;
		}
        // The next cycle starts only after the chosen pattern has fully run, because the pattern
        // above was awaited with yield return.
        StartCoroutine(DoAggress());
	}

	// Adds the vulnerable bit
	protected override IEnumerator DoVulnerable()
    {
        if (debugThis) Debug.Log("Emperor Vulnerable");

        // While the loop below runs, the hearts are exposed and the agent is stopped.
        anim.SetTrigger("Vulnerable");
        anim.ResetTrigger("Default");
        sound.Play("ShieldGone");
        sound.Play("Laser");
        EnableHearts();
        nowVulnerableTrap.Activate();
        nav.Stop();

        // The window shrinks by two seconds per stage; for example a defaultVulnerableTime of 10
        // gives 8 s at stage 1 and 4 s at stage 3.
        float vulnerableHold = defaultVulnerableTime - (stage * 2);
        // Ends early once healthAtThreshold is set, so a player who reaches the threshold need not
        // wait out the timer.
        while (vulnerableHold > 0f && !healthAtThreshold)
        {
            laserFlareHand.SetActive(true);
            laserFlareNyona.SetActive(true);
            // Each frame both flares are moved to the beam's ends and turned to face each other,
            // so the beam follows the hand and Nyona as they move.
            laserFlareHand.transform.position = handLoc.position;
            laserFlareNyona.transform.position = nyona.shootLoc.position;
            laserFlareHand.transform.forward = laserFlareNyona.transform.position - laserFlareHand.transform.position;
            laserFlareNyona.transform.forward = laserFlareHand.transform.position - laserFlareNyona.transform.position;
            TwineRenderer.Play("EnergyBeam", nyona.shootLoc.position, handLoc.position);
            vulnerableHold -= Time.deltaTime;
            yield return null;
        }
        laserFlareHand.SetActive(false);
        laserFlareNyona.SetActive(false);
        DisableHearts();



        // Reaching the threshold advances the stage; otherwise the trap for the current stage
        // fires instead.
        if (healthAtThreshold)
        {
            AdvanceStage();
        }
        // Activate based on stage
        else
        {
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
            {
                Debug.Log("Boss is beyond stages.");
            }
        }


        // Death is checked after the stage handling, and dying skips the shield return and the
        // restart of DoAggress.
        if (heartHealth <= 0)
        {
            CamRig.Shake(5f, 5f);
            Die();
            yield break;
        }

        anim.SetTrigger("Default");
        sound.Play("ShieldReturn");
        sound.Stop("Laser");
        StartCoroutine(DoAggress());
    }

    private IEnumerator AttackPattern1()
    {
        // Runs each step to completion in order; at the counts shown GroundSlash alone takes about
        // 12 s.
        yield return StartCoroutine(GroundSlash(5));
        yield return StartCoroutine(GroundPound(3));
        yield return StartCoroutine(ArcShockwave());
        yield return StartCoroutine(BallistaBarrage(4));
        yield return StartCoroutine(BallistaBarrageExplosive(4));
        yield return StartCoroutine(BallistaShots(3));
        yield return StartCoroutine(LeapAttack(3));
        yield return StartCoroutine(ChargeAttack(6));

    }

    private IEnumerator AttackPattern2()
    {
        yield return StartCoroutine(BallistaCircle());
        yield return StartCoroutine(BallistaBarrage(7));
        yield return StartCoroutine(LeapAttack(3));
        yield return StartCoroutine(GroundSlash(5));
        yield return StartCoroutine(GroundPound(3));
        yield return StartCoroutine(ChargeAttack(6));

    }

    private IEnumerator AttackPattern3()
    {
        yield return StartCoroutine(BallistaBarrageExplosive(4));
        yield return StartCoroutine(BallistaShots(3));
        yield return StartCoroutine(LeapAttack(3));
        yield return StartCoroutine(GroundSlash(5));
        yield return StartCoroutine(GroundPound(3));
        yield return StartCoroutine(ArcShockwave());
        yield return StartCoroutine(ChargeAttack(6));

    }

    /// <summary>
    /// Runs BallistaCircle eight times, about 40 s in all.
    /// </summary>
    private IEnumerator DebugPattern()
    {
        Debug.Log("Emperor is doing his debug pattern, don't forget to switch this back before committing ;)");
        for (int i = 0; i < 8; i++)

        {        
            yield return StartCoroutine(BallistaCircle());
        }
    }



    private IEnumerator GroundSlash(int num)
    {
        if (debugThis) Debug.Log("GroundSlash " + num);
        // Nearly zero speed with a tenfold turn rate keeps the Emperor in place but still turning
        // toward the player while slashing.
        nav.speed = 0.1f;
        nav.angularSpeed *= 10;
        nav.Resume();
        // One slash is taken off the count for the big final slash, so GroundSlash(5) gives four
        // small slashes and one big one, 2 s each, then a 2 s rest; with num of 1 or less only the
        // big slash happens.
        num--;
        while (num > 0)
		{
			anim.SetTrigger("GroundSlash");
			yield return new WaitForSeconds(1.2f);
			SolriVia.SparklerManager.Emit("SlashAttack", pos, rot);
			sound.Play("AirSlash");
			yield return new WaitForSeconds(0.8f);
			num--;
		}
		anim.SetTrigger("GroundSlash");
		yield return new WaitForSeconds(1.2f);
		SolriVia.SparklerManager.Emit("SlashAttackBig", pos, rot);
		sound.Play("BigAirSlash");
		yield return new WaitForSeconds(0.8f);
        // Speed and turn rate are restored from the cached values after the big slash, not to what
        // they were before this call.
        nav.speed = speed;
        nav.angularSpeed = rotSpeed;
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator GroundPound(int num)
    {
        if (debugThis) Debug.Log("GroundPound " + num);
        // Each pound takes 2.2 s, so GroundPound(3) lasts 6.6 s plus the 2 s rest; a num of zero
        // or less gives only the rest.
        while (num > 0)
        {
            anim.SetTrigger("GroundPound");
            yield return new WaitForSeconds(1f);
            SolriVia.SparklerManager.Emit("EmpGroundPoundBig", pos);
            sound.Play("Slam");
            yield return new WaitForSeconds(1.2f);
            num--;
        }
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator ArcShockwave()
    {
        if (debugThis) Debug.Log("ArcShockwave ");

        anim.SetTrigger("GroundPound");
        // The shockwave is emitted 1.05 s into the pound animation.
        yield return new WaitForSeconds(1.05f);
        SolriVia.SparklerManager.Emit("ArcWave-CircularAttack", pos);
        sound.Play("BigAirSlash");
        // The remaining 0.45 seconds of the animation.
        yield return new WaitForSeconds(1.05f - 0.6f);
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator BallistaBarrage(int num)
    {
        if (debugThis) Debug.Log("BallistaBarrage " + num);
        // One BallistaShot trigger covers the whole volley, and the animator is sent back to
        // Default after the last strike.
        anim.SetTrigger("BallistaShot");
        sound.Play("Fanfare");

        while (num > 0)
        {
            // The point is taken around the parent transform, not the boss, from a random point in
            // a unit sphere passed through Flat and scaled by 25; y is then set to 1, so the
            // upward offset does not reach the emitted position.
            Vector3 hitPoint = transform.parent.position + (UnityEngine.Random.insideUnitSphere.Flat() * 25f) + (Vector3.up * 30f);
            hitPoint.y = 1f;

            SolriVia.SparklerManager.Emit("BallistaAttack", hitPoint);
            // BallistaBarrage(4) emits four strikes over 2 s, then rests 3 s.
            yield return new WaitForSeconds(0.5f);
            num--;
        }
        anim.SetTrigger("Default");
        yield return new WaitForSeconds(3f);
    }

    private IEnumerator BallistaBarrageExplosive(int num)
    {
        if (debugThis) Debug.Log("BallistaBarrageExplosive " + num);
        anim.SetTrigger("BallistaShot");
        sound.Play("Fanfare");

        while (num > 0)
        {
            // Same placement as BallistaBarrage but with the explosive strike effect.
            Vector3 hitPoint = transform.parent.position + (UnityEngine.Random.insideUnitSphere.Flat() * 25f) + (Vector3.up * 30f);
            hitPoint.y = 1f;

            SolriVia.SparklerManager.Emit("BallistaAttackExplosive", hitPoint);
            yield return new WaitForSeconds(0.5f);
            num--;
        }
        anim.SetTrigger("Default");
        yield return new WaitForSeconds(3f);
    }

    private IEnumerator BallistaShots(int num)
    {
        if (debugThis) Debug.Log("BallistaShots " + num);
        anim.SetTrigger("BallistaShot");
        sound.Play("Fanfare");

        // Unlike the barrages these shots are 0.6 s apart and no Default trigger is sent;
        // BallistaShots(3) lasts 1.8 s plus the 2 s rest.
        while (num > 0)
        {
            Vector3 hitPoint = transform.parent.position + (UnityEngine.Random.insideUnitSphere.Flat() * 25f) + (Vector3.up * 30f);
            hitPoint.y = 1f;

            SolriVia.SparklerManager.Emit("BallistaAttack", hitPoint);
            yield return new WaitForSeconds(0.6f);
            num--;
        }
        yield return new WaitForSeconds(2f);

    }

    private IEnumerator BallistaCircle()
    {
        if (debugThis) Debug.Log("BallistaCircle");
        anim.SetTrigger("Summon");
        sound.Play("Fanfare");

        // The circle is centred on where the player stands when the attack starts, so moving
        // afterward escapes its centre.
        Vector3 hitPoint = Player.instance.pos;
        hitPoint.y = 1f;

        SolriVia.SparklerManager.Emit("BallistaCircle", hitPoint);
        yield return new WaitForSeconds(5f);
    }

    private IEnumerator LeapAttack(int num)
    {
        if (debugThis) Debug.Log("LeapAttack " + num);
        // The turn rate is doubled during the 3.5 s windup and restored from the cached value
        // after landing.
        nav.angularSpeed *= 2;
        yield return new WaitForSeconds(1f);
        anim.SetTrigger("LeapAttack");
        yield return new WaitForSeconds(2.5f);
        // The ground pound and slash effects are emitted together at the landing position.
        SolriVia.SparklerManager.Emit("EmpGroundPound", pos);
        SolriVia.SparklerManager.Emit("SlashAttack", pos, rot);
        sound.Play("Slam");
        sound.Play("AirSlash");

        nav.angularSpeed = rotSpeed;
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator ChargeAttack(int num)
    {
        if (debugThis) Debug.Log("ChargeAttack " + num);
        anim.ResetTrigger("Default");
        anim.SetTrigger("ChargeAttack");
        // Speed grows by 2 and turn rate by 90 per second until the agent is within 3 units of its
        // destination; if it already is, the charge ends at once.
        while (nav.remainingDistance > 3f)
        {
            nav.speed += Time.deltaTime * 2;
            nav.angularSpeed += Time.deltaTime * 90;
            yield return null;
        }
        anim.SetTrigger("Default");
        // The agent is left stopped, and the next DoAggress resumes it.
        nav.Stop();
        nav.speed = speed;
        nav.angularSpeed = rotSpeed;
        yield return new WaitForSeconds(2f);
    }

    protected override void EnableWeapon()
	{
		// Unity's object bool check skips the call when no weapon is assigned or it has been
		// destroyed.
		if (weapon)
		{
			weapon.StartAttack();
		}
	}

	protected override void DisableWeapon()
	{
		if (weapon)
		{
			weapon.EndAttack();
		}
	}

	[UsedImplicitly]
	private void Footstep()
	{
		// Plays a footstep sound and a dust puff at the boss's position.
		sound.Play("Footstep");
		SolriVia.SparklerManager.Emit("DustPuff", pos);
	}


    protected override void EnableHearts()
    {
        SolriVia.SparklerManager.Emit("MagicShieldDown", pos);
        // The shield fades only on the emperor route, but its collider is switched off on both
        // routes.
        StopCoroutine(shieldFadeRoutine);
        if (pick == FinalBossPick.emperor)
        {
            shieldFadeRoutine = StartCoroutine(FadeShield(0));
        }
        eggShield.GetComponent<Collider>().enabled = false;
        base.EnableHearts();
    }

    protected override void DisableHearts()
    {
        SolriVia.SparklerManager.Emit("MagicShieldUp", pos);
        // Reactivated first because a fade to zero deactivates the shield, and the fade-in needs
        // it active.
        eggShield.SetActive(true);
        StopCoroutine(shieldFadeRoutine);
        if (pick == FinalBossPick.emperor)
        {
            shieldFadeRoutine = StartCoroutine(FadeShield(1));
        }
        eggShield.GetComponent<Collider>().enabled = true;
        base.DisableHearts();
    }

    protected override void Die()
    {
        sound.Play("Death");
        base.Die();
    }

    private IEnumerator FadeShield(float targetAlpha)
    {
        if (debugThis) Debug.Log("Start fading the shield to " + targetAlpha);
        // The fade starts from the current tint, so a fade that was stopped partway continues from
        // that alpha.
        Color newColour = eggShield.GetComponent<Renderer>().material.GetColor("_Tint");
        // At 1.5 alpha per second, a full fade between 0 and 1 takes about 0.67 s.
        float fadeSpeed = 1.5f;
        if (targetAlpha >= 1f)
        {
            while(eggShield.GetComponent<Renderer>().material.GetColor("_Tint").a <= targetAlpha)
            {
                newColour.a += Time.deltaTime * fadeSpeed;
                if (newColour.a > 1)
                {
                    newColour.a = 1;
                }
                // Reading material on a Renderer gives it its own material instance, so the tint
                // change applies only to this shield.
                eggShield.GetComponent<Renderer>().material.SetColor("_Tint", newColour);
                yield return null;
            }
        }
        else
        {
            while(eggShield.GetComponent<Renderer>().material.GetColor("_Tint").a >= targetAlpha)
            {
                newColour.a -= Time.deltaTime * fadeSpeed;
                if (newColour.a < 0)
                {
                    newColour.a = 0;
                    // Going below zero clamps alpha to 0 and deactivates the shield object.
                    eggShield.SetActive(false);
                }
                eggShield.GetComponent<Renderer>().material.SetColor("_Tint", newColour);
                yield return null;
            }
        }
        yield return null;
    }
}
