/*
 * Base class for bosses. Start collects the child weak spots and hearts and gives each one a
 * back-reference, and those parts report hits through HitWeakSpot and HitHeart. The first heart
 * hit while the boss is asleep only wakes it. After that, each AdvanceStage raises stage and
 * recomputes heartThreshold, and HitHeart cannot push health below that threshold. Die,
 * EnableWeapon, DisableWeapon, EnableHearts and DisableHearts are protected hooks that this class
 * never calls itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using SolriVia;

public abstract class BaseBossScript : WEntity
{
    [Header("= Base Boss Properties")]
    [SerializeField]
    private string bossName;
    [SerializeField]
    private TextAsset bossSubtitle;
    [ReadOnly]
    [SerializeField]
	protected int stage;
    [Tooltip("Activates when the heart is attacked while the boss is not yet awake")]
    public Trap trapOnAggro;
    [Tooltip("This trap will be activated as soon as the boss is defeated")]
    [SerializeField]
    protected Trap trapOnDefeat;
    [SerializeField]
	protected bool debugThis;

    [SerializeField]
    [Tooltip("How much damage must be taken in weakspots for the boss to become vulnerable?")]
    [Range(0f,10f)]
	protected int weakSpotHealth = 2;
    [SerializeField]
    [Range(50f, 300f)]
    [Tooltip("How much damage must be taken in the heart for the boss to actually die?")]
    [FormerlySerializedAs("heartHealth")]
    protected int maxHeartHealth = 75;
    [ReadOnly]
    [SerializeField]
	protected int heartHealth;
    [Tooltip("Bosses' health cannot be reduced below this threshold without advancing stage")]
    [ReadOnly]
    [SerializeField]
	protected int heartThreshold;
    [SerializeField]
    [Tooltip("Determines what fraction of health will the boss have to lose before advancing to the next stage, and thus how many total stages before the boss dies")]
    [Range(1f, 5f)]
    protected int numStages = 3;
    [SerializeField]
    [Tooltip("How long will the boss' heart remain exposed when made vulnerable? Modified by stage multiplier on some bosses")]
    [Range(1,20)]
    protected float defaultVulnerableTime = 13f;

    /// <summary>
    /// Holds the inspector's weakSpotHealth, copied in Start before any hit lowers the working
    /// value.
    /// </summary>
    protected int maxWeakSpotHealth;
	protected bool awake;
	protected List<BossWeakSpotScript> weakSpots = new List<BossWeakSpotScript>();
    protected List<BossHeartScript> hearts = new List<BossHeartScript>();

    protected bool hideHearts = true;

    /// <summary>
    /// True once HitHeart has pushed health down to the current stage's floor. Because HitHeart
    /// clamps, equality is the usual case.
    /// </summary>
    protected bool healthAtThreshold
    {
        get
        {
            return heartHealth <= heartThreshold;
        }
    }
    /// <summary>
    /// Vector from the boss to the player, passed through SuperBehaviour.Flatten and not
    /// normalized. angleToPlayer compares it with fwd in degrees, from 0 to 180.
    /// </summary>
    protected Vector3 dirToPlayer
    {
        get
        {
            return SuperBehaviour.Flatten(Player.instance.pos - pos);
        }
    }
    protected virtual float angleToPlayer
    {
        get
        {
            return Vector3.Angle(dirToPlayer, fwd);
        }
    }
    protected float distanceToPlayer
    {
        get
        {
            return Vector3.Distance(Player.instance.pos, pos);
        }
    }

	/// <summary>
	/// Init(this) lets each part report back to this boss. GetComponentsInChildren skips children
	/// that are inactive at this point, so those are never registered.
	/// </summary>
	protected virtual void Start()
	{
        maxWeakSpotHealth = weakSpotHealth;
        heartHealth = maxHeartHealth;
        foreach (BossWeakSpotScript weakspot in GetComponentsInChildren<BossWeakSpotScript>())
        {
            weakSpots.Add(weakspot);
            weakspot.Init(this);
        }
        foreach (BossHeartScript heart in GetComponentsInChildren<BossHeartScript>())
        {
            hearts.Add(heart);
            heart.Init(this);
        }
    }

	protected virtual void ShowName()
	{
        BossNameDisplay.Show(bossName, LoadLocalizedString.Load(bossSubtitle));
	}

	protected virtual void AdvanceStage()
	{
        if (debugThis)
            Debug.Log("Advancing to stage " + (stage + 1), this);

        stage ++;

        SetHeartThreshold();
	}

	/// <summary>
	/// Each call lowers weakSpotHealth by exactly one, whatever damage is passed.
	/// </summary>
	public virtual void HitWeakSpot(int damage)
	{
        if (debugThis)
            Debug.Log("HitWeakSpot", this);
        weakSpotHealth -= 1;
    }

	public virtual void HitHeart(int damage)
	{
        if (debugThis)
            Debug.Log("HitHeart", this);
        // While the boss is asleep, a heart hit only wakes it and deals no damage.
        if (!awake)
        {
            BeginAwaken();
            return;
        }

		heartHealth -= damage;

		// Clamps to the stage floor. For example, health 55, threshold 50 and damage 10 give 50,
		// not 45.
		if (heartHealth < heartThreshold)
			heartHealth = heartThreshold;
	}

	/// <summary>
	/// Sets awake without advancing stage, so stage and heartThreshold keep their current values
	/// until Woken or another AdvanceStage call.
	/// </summary>
	public virtual void BeginAwaken()
	{
        if (trapOnAggro)
            trapOnAggro.Activate();
		awake = true;
		anim.SetTrigger ("Default");
	}

	/// <summary>
	/// Marks the boss awake and moves it into the next stage, which sets a new threshold.
	/// </summary>
	protected virtual void Woken()
	{
		awake = true;
		AdvanceStage ();
	}

	protected virtual void Die()
	{
        if (debugThis)
            Debug.Log("Boss dead!", this);

        if (trapOnDefeat)
            trapOnDefeat.Activate();

		anim.SetTrigger ("Die");

		StopAllCoroutines ();
	}
    
    /// <summary>
    /// Fraction of full heart health. For example, 50 of 75 gives 0.667.
    /// </summary>
    public float hpFraction
    {
        get
        {
            return heartHealth / (float)maxHeartHealth;
        }
    }

    protected virtual void EnableWeapon()
    {
    }

    protected virtual void DisableWeapon()
    {
    }

    /// <summary>
    /// Integer division happens first. With 75 health over 3 stages the share is 25, so stage 1
    /// floors at 50, stage 2 at 25 and stage 3 at 0. With 100 health the share is 33, giving 66, 33
    /// and 0.
    /// </summary>
    protected virtual void SetHeartThreshold()
    {
        heartThreshold = maxHeartHealth / numStages * (numStages - stage);
    }
    
    protected virtual void EnableHearts()
    {
        foreach (BossHeartScript heart in hearts)
        {
            heart.gameObject.SetActive(true);
        }
    }
    
    protected virtual void DisableHearts()
    {
        foreach (BossHeartScript heart in hearts)
        {
            heart.gameObject.SetActive(false);
        }
    }
}
