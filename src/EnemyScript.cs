/*
 * Base behaviour for AI enemies, built as a state machine. Update reads `state` and calls one
 * per-state update method; the *Init methods switch `state` and set up the nav agent's
 * destination, speed and stopping. Targets come from SearchForTarget, which checks the player
 * first and then each collection that AssignTargetGroups added to potentialTargets. Damage enters
 * through Hurt, which applies resistances and then flies the enemy back, flinches it,
 * counter-attacks or calls Die. Timed returns to idle use string-based Invoke or coroutines. Every
 * active instance shares the static `enemies` list.
 */
using System.Collections;
using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Abstract base: each concrete enemy supplies AddToTypeLists and RemoveFromTypeLists, which
/// OnEnable, OnDisable and Die call. SelectionBase makes a scene-view click on any child select
/// this object.
/// </summary>
[SelectionBase]
public abstract class EnemyScript : WEntity, IAnimPausable, IHurtable
{
    //////////////////////////////////////// Inspector Info and Configuration
    public enum Moods
    {
        /// <summary>
        /// ChaseUpdate reads the mood: aggressive enemies path toward the target, while defensive
        /// ones pin their destination to their own position and only pivot to face it.
        /// </summary>
        aggressive,
        defensive,
    }

    /// <summary>
    /// Update has a case only for sleep, idle, patrol, chase, engage and attack. In NONE or
    /// inactive the enemy does nothing per frame until an Invoke, an animation event, a coroutine
    /// or an outside call runs an Init method.
    /// </summary>
    protected enum States
    {
        NONE,
        inactive = 10,
        sleep = 20,
        idle = 30,
        patrol = 40,
        chase = 50,
        engage = 60,
        attack = 70,
    }

    [Header("Enemy Parameters")]
    [SerializeField] public Stats stats;
    [System.Serializable]public class Stats
    {
        [Header("Mood and Health")]
        public Moods mood;
        /// <summary>
        /// Start copies the inspector `hp` into this, so the slider value is the starting health.
        /// hpFraction only means anything after Start has run.
        /// </summary>
        [HideInInspector] public int maxHp;
        [Range(1, 100)]public int hp = 25;
        /// <summary>
        /// Worked example: hp 10 with maxHp 25 gives 0.4. The float cast keeps the division from
        /// truncating to 0.
        /// </summary>
        public float hpFraction => (float)hp / maxHp;
        /// <summary>
        /// EngageUpdate reads pivotEngaging. The animation events PivotAttackingOn and
        /// PivotAttackingOff switch pivotAttacking at runtime, and AttackUpdate reads it.
        /// </summary>
        public bool pivotEngaging;
        public bool pivotAttacking;

        [Header("Attack Delay and Range"), FormerlySerializedAs("minAttackDelay"), Range(0, 10)]
        public float minAttackCooldown = 0.5f;
        [FormerlySerializedAs("maxAttackDelay"), Range(0, 10)]
        public float maxAttackCooldown = 2.5f;
        /// <summary>
        /// Chase switches to engage at or inside this distance. Engage backs away inside 0.9 of it
        /// and returns to chase beyond it.
        /// </summary>
        [Range(0, 50)]public float attackRange = 5;

        [Header("Sound and Vision")] 
        [Range(0, 50)]public float visionRange = 10;
        [Range(1, 180), Tooltip("This range is actually doubled as it goes in both directions." +
                                " So if you want an enemy to have a 90' viewing arc, set this to 45.")]
        public float visionCone = 40;
        [Tooltip("If unticked this enemy can see through walls, essentially. Use with caution.")]
        public bool requireLOS = true;
        [Range(0, 10), Tooltip("Acts as a sensitivity multiplier for this enemy's hearing. A multiplyer set to 2 " +
                               "will mean this enemy can hear things twice as far away or twice as quiet as normal.")]
        public float hearingMultiplyer = 1;
        
        [Header("Flyback"), Tooltip("Does this enemy flyback when they're hurt?")]
        public bool flysBackOnHurt;
        [Range(0.1f, 10), Tooltip("Multiplies the strength/distance this enemy flysback if the flysBackOnHurt flag is raised.")]
        public float flybackForceMultiplier = 1;
        [FormerlySerializedAs("headIKverticalOffset")]
        public float headIkVerticalOffset;

        [Header("Weapons"), Tooltip("Usually the right hand, if this enemy equips a weapon it will parent to this locator.")]
        public Transform wepLoc;
        [Tooltip("One of these prefabs will be instantiated and placed in the wepLoc, provided neither this nor wepLoc " +
                 "are null. All spawned enemies will draw from later heat lists as more bosses are defeated. 0 bosses = " +
                 "0th list, 1 bosses = 1st list, 2+ bosses = 2nd list")]
        public WeaponLists weaponLists;
        [Tooltip("Rather than dropping their weapon, this enemy will clean it up when they die. Only planned to be " +
                 "used in the unusual events of the Intro Sequence.")]
        public bool destroyWepOnDrop;
        [Tooltip("If true the strikes of this enemy can deal damage to bystanders with the same basic name (such " +
                 "as Enemy-Polto), if false they can't.")]
        public bool friendlyFire = true;
        [Tooltip("This enemy won't lose angryness from attacking their target - use with care!")]
        public bool alwaysAngry;
        [Tooltip("Disable this enemy when they're far away from the player. Don't tick if you want enemies to be able to" +
                 " fight each other without the player nearby.")]
        public bool cullAtDistance;
        [Tooltip("Is this enemy unusually large/small? They will temporarily scale any weapons they equip by this factor.")]
        [Range(0.1f, 10)]
        public float weaponScaleMultiplier = 1;

        [Header("Movement Speeds"), Tooltip("The speed used when patrolling and other casual actions.")]
        [Range(0.1f, 10)]
        public float walkSpeed = 1f;
        [Tooltip("The speed used in aggressive actions such as chasing.")]
        [Range(0.1f, 20)]
        public float runSpeed = 2f;
        [Header("Pivoting")]
        [Tooltip("If this enemy pivots during states (see below bools), how fast do they pivot?")]
        [Range(0, 10)]public float pivotSpeed = 1.5f;

        [Header("Threat and Anger")]
        [Tooltip("For determining intensity of combat music - additive between multiple enemies; one 5x multiplier enemy will be " +
                 "as intense as five 1x multiplier enemies."), Range(0, 10)]
        public float threatMultiplier = 1;

        [Header("Visibility and Targeting")] 
        [Tooltip("If true this enemy will lose their target and become confused if they get within a small arc directly behind them.")]
        public bool loseTargetBehind = true;

        [Tooltip("Allows the enemy to fire flinch anim triggers.")]
        public bool canFlinch = true;
    }

    /// <summary>
    /// AssignTargetGroups turns the non-player flags into collections added to potentialTargets.
    /// The player flag is read directly in SearchForTarget.
    /// </summary>
    [SerializeField] protected TargetingGroups targetGroups;
    [System.Serializable]public class TargetingGroups
    {
        public bool player = true;
        public bool plants = true;
        public bool polto = true;
        public bool tsarr = true;
        public bool mudmen = true;
        public bool meretian = true;
    }

    /// <summary>
    /// ApplyResistance picks one of these fields by damage type.
    /// </summary>
    [SerializeField] public Resistances resistances;
    [System.Serializable]public class Resistances
    {
        public DamageResistance stabResistance;
        public DamageResistance slashResistance;
        public DamageResistance smashResistance;
    }

    /// <summary>
    /// Read only by DropPickups on death.
    /// </summary>
    [SerializeField] protected DropInfo dropInfo;
    [System.Serializable]public class DropInfo
    {
        public GameObject[] droppables;
        /// <summary>
        /// DropPickups loops while i &lt; dropCount, so a fraction rounds up: 1.5 runs for i = 0
        /// and 1, giving two drops.
        /// </summary>
        [Range(0, 10)]public float dropCount;
        [Range(0, 100)]public float dropChance = 50;
    }

    [SerializeField] protected NavInfo navInfo;
    [System.Serializable]public class NavInfo
    {
        [ReadOnly]
        public List<PatrolWaypoint> waypoints = new List<PatrolWaypoint>();
        public WaypointSet[] waypointSets;
        [Tooltip("True: Move between waypoints in random order. False: Move between waypoints in their list order, looping around at end.")]
        public bool patrolRandomly;
        /// <summary>
        /// AdvanceWaypoint can push this one past the end. The activeWaypoint getter puts it back
        /// to 0 when next read, which makes ordered patrols loop: with 3 waypoints, index 2 becomes
        /// 3, and the next read resets it and returns waypoints[0].
        /// </summary>
        [HideInInspector]public int activeWaypointIndex;
        public bool canPatrol => waypoints.Count>0;
        public PatrolWaypoint activeWaypoint
        {
            get
            {
                // An empty list gives null, so callers check canPatrol before reading members of
                // the result.
                if (waypoints.Count <= 0)
                    return null;
                if (activeWaypointIndex >= waypoints.Count)
                    activeWaypointIndex = 0;
                return waypoints[activeWaypointIndex];
            }
        }

        /// <summary>
        /// Null sets are skipped, and the Contains check keeps each waypoint only once even if
        /// several sets share it.
        /// </summary>
        public void UnboxWaypoints()
        {
            foreach (var pg in waypointSets)
            {
                if (!pg)
                    continue;
                foreach (var waypoint in pg.GetWaypoints())
                    if (!waypoints.Contains(waypoint))
                        waypoints.Add(waypoint);
            }
        }

    }

    [System.Serializable]public class WeaponLists
    {
        public NewWeapon[] weaponsHeat1;
        public NewWeapon[] weaponsHeat2;
        public NewWeapon[] weaponsHeat3;

        /// <summary>
        /// Boss_02 is tested first, so its flag alone selects the third list whatever the Boss_01
        /// flag is.
        /// </summary>
        public NewWeapon[] currentHeatList
        {
            get
            {
                if (GetProgressFlag.CheckFlag(eProgressFlags.Boss_02_Defeated)) return weaponsHeat3;
                if (GetProgressFlag.CheckFlag(eProgressFlags.Boss_01_Defeated)) return weaponsHeat2;
                return weaponsHeat1;
            }
        }
    }

    /// <summary>
    /// Shared by every instance. OnEnable adds, and OnDisable and Die remove. Die uses membership
    /// as its guard, so an enemy can only go through death once.
    /// </summary>
    public static List<WEntity> enemies = new List<WEntity>();

    //////////////////////////////////////// Private and Protected Vars (could be serialized to help diagnose problems)
    protected States state = States.idle;
    protected NewWeapon myWeapon;
    protected NaturalWeapon[] natWeps;
    protected EnemyGroup group;
    protected ShieldScript shield;
    [Tooltip("Which layers can't I see through?")]
    protected LayerMask visionMask;
    /// <summary>
    /// The spawn position, captured in Start. IdleInit walks the enemy back here whenever it idles
    /// with no patrol.
    /// </summary>
    protected Vector3 originPos;
    /// <summary>
    /// The three flags below are switched by the animation-event helpers near the end of the class.
    /// OnAnimatorIK reads headIK and handIK, and OnAnimatorMove reads rootMotion.
    /// </summary>
    protected bool headIK;
    protected bool rootMotion;
    protected bool handIK;
    /// <summary>
    /// Eased toward 1 or 0 with Step on each IK pass, then applied as the look-at weight, so the
    /// head blends in and out rather than snapping.
    /// </summary>
    float headIKstrength;
    /// <summary>
    /// Set by Hurt when there is no target and by TargetPlayer(true). While angry, vision range is
    /// multiplied by 5, the vision cone is skipped, and the engage line-of-sight and behind checks
    /// are skipped.
    /// </summary>
    protected bool isAngry;
    /// <summary>
    /// Decremented every frame in Update, including while inactive, and allowed to go negative.
    /// </summary>
    protected float attackCooldown;
    [Tooltip("Expose some behavioural data to the console, you should only flag this for one enemy at a time.")]
    [SerializeField]protected bool debugThis;
    Vector3 originalWeaponScale;
    /// <summary>
    /// Set by any hit flagged as from the player. Die uses it to decide whether the kill counts
    /// toward the player's stats.
    /// </summary>
    protected bool hitByPlayer;

    /// <summary>
    /// Called from OnEnable and OnDisable, and also from Die so a dead enemy leaves its type list
    /// before its corpse is disabled.
    /// </summary>
    protected abstract void AddToTypeLists();
    protected abstract void RemoveFromTypeLists();

    #region Top Level Methods (public, animation, setup, calls to other behaoviours)

    /// <summary>
    /// Called once from Start; each call appends again. SearchForTarget walks the resulting
    /// collections in the order added, after the player.
    /// </summary>
    void AssignTargetGroups()
    {
        if (targetGroups.plants)
        {
            potentialTargets.Add(Needlenose.needlenoses);
            potentialTargets.Add(PotshotScript.potshots);
            potentialTargets.Add(WhiplashScript.whiplashes);
        }

        if (targetGroups.polto)
            potentialTargets.Add(NewPoltoScript.polto);

        if (targetGroups.tsarr)
            potentialTargets.Add(Tsarr.tsarri);

        if (targetGroups.mudmen)
            potentialTargets.Add(Mudman.mudmen);

        if (targetGroups.meretian)
        {
            potentialTargets.Add(MeretianSoldierScript.meretians);
            potentialTargets.Add(SpinnerScript.spinners);
        }
    }

    /// <summary>
    /// Returns -1 when there is no nav agent, and a set is ignored in that case, so `speed *=`
    /// arithmetic does nothing without an agent.
    /// </summary>
    protected float speed
    {
        get { return nav? nav.speed : -1; }
        set { if (nav) nav.speed = value; }
    }

    /// <summary>
    /// The setter only forwards to SetDestination while the agent is on the NavMesh, so assignments
    /// off the mesh are dropped without an error.
    /// </summary>
    protected Vector3 dest
    {
        get { return nav.destination; }
        set
        {
            if (nav.isOnNavMesh)
                nav.SetDestination(value);
        }
    }

    public bool isDead => stats.hp <= 0;

    /// <summary>
    /// The getter scales by 5 while angry, but the setter writes the base stat. For example, a base
    /// of 10 reads as 50 when angry, and setting 12 makes the angry value 60.
    /// </summary>
    protected float visionRange
    {
        get { return isAngry ? stats.visionRange * 5 : stats.visionRange ; }
        set { stats.visionRange = value; }
    }

    protected void RollAttackCooldown()
    {
        attackCooldown = Random.Range(stats.minAttackCooldown, stats.maxAttackCooldown);
    }

    /// <summary>
    /// The order matters: maxHp is captured from hp before anything reads hpFraction, waypoints are
    /// unboxed before patrol logic can run, and target groups are set before SearchForTarget runs.
    /// </summary>
    protected virtual void Start()
    {
        shield = GetComponentInChildren<ShieldScript>();
        if (shield) shield.Init(this);

        if (GetComponentInChildren<HealthBar>()) GetComponentInChildren<HealthBar>().Init(this);

        if (!cc)
            stats.flysBackOnHurt = false;

        group = GetComponentInParent<EnemyGroup>();
        natWeps = GetComponentsInChildren<NaturalWeapon>();
        foreach (var natWep in natWeps) natWep.Init(this);
        if(debugThis) Debug.Log(name + " - found " + natWeps.Length + " natural weapons", this);

        // GetComponentsInChildren includes this object itself, so the transform comparison keeps
        // the parent targetable while nested enemies are hidden from targeting.
        foreach (var childEnemy in GetComponentsInChildren<EnemyScript>())
            if (childEnemy.transform != transform)
                childEnemy.targetable = false;
            
        
        visionMask = LayerMask.GetMask("Level/LevelGeom");
        originPos = transform.position;

        stats.maxHp = stats.hp;

        navInfo.UnboxWaypoints();
        AssignTargetGroups();
        // The random index is in [0, Length) because of the int overload of Random.Range.
        if (stats.weaponLists.currentHeatList.Length > 0 && stats.wepLoc)
            PickupWeapon(
                Instantiate(stats.weaponLists.currentHeatList[Random.Range(0, stats.weaponLists.currentHeatList.Length)]),
                stats.wepLoc);

        if (!head)
            Debug.LogError("Enemy "+name+" does not have a WHeadHeight component in it's hierarchy, this is required!");

        // A small random spread of 0.95–1.05 keeps identical enemies from animating in lockstep.
        anim.speed = Random.Range(0.95f, 1.05f);

        if (stats.cullAtDistance)
            StartCoroutine(RunNavCulling());
        StartCoroutine(RunSmrCulling());
        
    }

    /// <summary>
    /// OnEnable and OnDisable keep the shared lists in step with the object's active state, so
    /// re-enabling a culled enemy registers it again.
    /// </summary>
    protected virtual void OnEnable()
    {
        enemies.Add(this);
        AddToTypeLists();
    }
    protected virtual void OnDisable()
    {
        enemies.Remove(this);
        RemoveFromTypeLists();
    }

    /// <summary>
    /// The Speed parameter is damped over 0.2 seconds so locomotion blends smoothly. States without
    /// a case (inactive, NONE) skip all per-state logic.
    /// </summary>
    protected virtual void Update()
    {
        if (nav)
            anim.SetFloat("Speed", nav.velocity.magnitude, 0.2f, Time.deltaTime);
        attackCooldown -= Time.deltaTime;
        switch (state)
        {
            case States.sleep:SleepUpdate();
                break;
            case States.idle:IdleUpdate();
                break;
            case States.patrol:PatrolUpdate();
                break;
            case States.chase:ChaseUpdate();
                break;
            case States.engage:EngageUpdate();
                break;
            case States.attack:AttackUpdate();
                break;
        }
    }

    /// <summary>
    /// Stops when the enemy dies. Turning the agent off freezes nav-driven movement for distant
    /// enemies until the next 5-second check.
    /// </summary>
    IEnumerator RunNavCulling()
    {
        if (!nav)
            yield break;
        
        // A random start delay of up to 5 seconds spreads the checks of many enemies across
        // different frames.
        yield return new WaitForSeconds(Random.Range(0,5f));
        while (!isDead)
        {
            nav.enabled = DistanceToPlayer() < 50;
            yield return new WaitForSeconds(5);
        }
    }
    /// <summary>
    /// Sets skin-weight quality by distance to the player: over 30 units uses Bone1, over 15 uses
    /// Bone2, otherwise Bone4. For example, 20 units gives Bone2. The loop re-checks every 5
    /// seconds after a random start delay.
    /// </summary>
    IEnumerator RunSmrCulling()
    {
        var smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (smrs.Length <= 0)
            yield break;
        yield return new WaitForSeconds(Random.Range(0, 5f));
        while (enabled)
        {
            var dist = DistanceToPlayer();
            foreach (var smr in smrs)
            {
                if (!smr)
                    continue;
                if (dist > 30)
                    smr.quality = SkinQuality.Bone1;
                else if (dist > 15)
                    smr.quality = SkinQuality.Bone2;
                else
                    smr.quality = SkinQuality.Bone4;
            }

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// The root-motion delta is scaled by scale.x so scaled enemies cover matching ground. Deltas
    /// whose squared length is 0.0002 or less (about 0.014 units a frame) are ignored.
    /// </summary>
    void OnAnimatorMove()
    {
        var deltaPos = anim.deltaPosition * scale.x;

        if (rootMotion && deltaPos.sqrMagnitude > 0.0002f)
        {
            // Within 2 units of the player the method returns early, so neither position nor
            // rotation from root motion is applied.
            if (DistanceToPlayer() < 2)
                return;
            if (nav && nav.isOnNavMesh)
                nav.Warp(pos + deltaPos);
            else if (rb)
                rb.MovePosition(pos + deltaPos);
            else
                transform.Translate(deltaPos, Space.Self);
        }
        // Animation rotation is applied even when rootMotion is off, as long as its Euler-angle
        // magnitude passes the threshold.
        if (anim.deltaRotation.eulerAngles.sqrMagnitude > 0.03f)
            transform.Rotate(anim.deltaRotation.eulerAngles);
    }

    /// <summary>
    /// Unity calls this during the IK pass. The look-at weight eases toward 1 only when head IK is
    /// on and a target exists, and toward 0 otherwise.
    /// </summary>
    protected void OnAnimatorIK()
    {
        if (headIK)
        {
            if (target)
            {
                anim.SetLookAtPosition(target.head.pos+Vector3.up * stats.headIkVerticalOffset);
                headIKstrength = headIKstrength.Step(1, 1);
            }else
                headIKstrength = headIKstrength.Step(0, 1);
        }else
            headIKstrength = headIKstrength.Step(0, 1);
        anim.SetLookAtWeight(headIKstrength);
        // The left hand is pinned to the held weapon's offHandLoc at full weight while handIK is
        // on, and released otherwise.
        if (myWeapon && myWeapon.offHandLoc)
            if (handIK)
            {
                anim.SetIKPosition(AvatarIKGoal.LeftHand, myWeapon.offHandLoc.position);
                anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
            }else
                anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
    }

    /// <summary>
    /// Hitting an object tagged "Entities/Breakable" sends it 5 damage, directed from the first
    /// contact point toward the object's position.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Entities/Breakable")
            SendHurt(other.transform, 5, DamageTypes.none, other.transform.position - other.contacts[0].point, false);
    }

    #endregion Top Level Methods (public, animation, setup, calls to other behaoviours)

    #region Enemy State Machine

    /// <summary>
    /// The collider is off during sleep. TargetFound calls SleepEnd rather than ChaseInit when it
    /// finds a target from this state.
    /// </summary>
    protected virtual void SleepInit()
    {
        if (col)
            col.enabled = false;
        state = States.sleep;
    }

    protected virtual void SleepUpdate()
    {
        SearchForTarget();
    }

    ///<summary>Re-enables the collider and plays the "Wake" animation.</summary>
    protected virtual void SleepEnd()
    {
        if (col)
            col.enabled = true;
        // This only plays the wake animation and leaves the enemy inactive; nothing here schedules
        // the next state.
        InactiveInit("Wake", false);
    }
    
    /// <summary>
    /// Routes on entry: dead goes to inactive, a held target goes to chase, and otherwise the enemy
    /// walks back to originPos.
    /// </summary>
    protected virtual void IdleInit()
    {
        if (debugThis)
            Debug.Log(name + " - IdleInit", this);

        if (isDead)
        {
            InactiveInit();
            return;
        }
        if (target)
        {
            ChaseInit();
            return;
        }
        if (nav && nav.isOnNavMesh)
        {
            dest = originPos;
            nav.Resume();
            speed = stats.walkSpeed ;
        }
        if (col)
            col.enabled = true;
        // Clears a flinch queued during combat so it does not play once the enemy is calm.
        anim.ResetTrigger("Flinch");
        state = States.idle;
    }

    /// <summary>
    /// Starts patrolling unless the active waypoint is a waitForProceed one and the enemy is within
    /// 0.4 units of it by the Flat() distance. That exception keeps the enemy parked there,
    /// searching, until SendToWaypoint or AdvanceWaypoint moves it on.
    /// </summary>
    protected virtual void IdleUpdate()
    {
        if (nav && nav.isOnNavMesh && navInfo.canPatrol &&
            !(navInfo.activeWaypoint.waitForProceed && (navInfo.activeWaypoint.pos - pos).Flat().magnitude < 0.4f))
        {
            PatrolInit();
            return;
        }
        SearchForTarget();
    }

    /// <summary>
    /// Falls back to idle when patrolling is impossible. IdleInit never calls PatrolInit directly,
    /// so the two cannot recurse into each other.
    /// </summary>
    protected virtual void PatrolInit()
    {
        if (debugThis)
            Debug.Log(name + " - PatrolInit", this);
        if (!nav || !nav.isOnNavMesh || !navInfo.canPatrol)
        {
            IdleInit();
            return;
        }
        nav.Resume();
            dest = navInfo.activeWaypoint.pos;
            speed = stats.walkSpeed;
            state = States.patrol;
    }

    protected virtual void PatrolUpdate()
    {
        //If the patrol behaviour is no longer possible
        if (!nav || !nav.isOnNavMesh || !navInfo.canPatrol)
        {
            IdleInit();
            return;
        }
        //If the patrol is interrupted by something more important
        if (target)
        {
            ChaseInit();
            return;
        }
        //Execute the patrol routine
        if (debugThis)
            Debug.Log(name + " - nav remain dist: "+ nav.remainingDistance, this);
        if (!nav.pathPending && nav.remainingDistance < 0.4f)
        {
            if (navInfo.activeWaypoint.waitForProceed)
            {
                // Rotates toward the waypoint's facing, then stops and fires its activation once
                // the facing matches exactly. MoveTowards reaches the exact value, so equality
                // does hold. Idle then keeps it there, searching, until it is told to proceed.
                fwd = Vector3.MoveTowards(fwd, navInfo.activeWaypoint.fwd.Flatten(), 5 * Time.deltaTime);
                if (fwd == navInfo.activeWaypoint.fwd.Flatten())
                {
                    IdleInit();
                    nav.Stop();
                    if (navInfo.activeWaypoint.activateWhenReached)
                        navInfo.activeWaypoint.activateWhenReached.Activate();
                }
            }
               
            else
            {
                // AdvanceWaypoint sets the state to patrol. If the new waypoint has a wait, the
                // timed InactiveInit then overrides that, and IdleInit is invoked after the wait
                // so IdleUpdate starts the patrol again.
                AdvanceWaypoint();
                if (navInfo.activeWaypoint.minWaitTime + navInfo.activeWaypoint.maxWaitTime > 0)
                    InactiveInit(Random.Range(navInfo.activeWaypoint.minWaitTime, navInfo.activeWaypoint.maxWaitTime));
            }
        }else if(nav.isOnOffMeshLink)
            Traverse();
        else
            SearchForTarget();
    }

    /// <summary>
    /// Fires the leaving activation of the current waypoint, appends the new one and makes it
    /// active, then restarts patrol toward it.
    /// </summary>
    public void SendToWaypoint(PatrolWaypoint newWaypoint)
    {
        if(navInfo.activeWaypoint && navInfo.activeWaypoint.activateWhenLeaving)
            navInfo.activeWaypoint.activateWhenLeaving.Activate();
        navInfo.waypoints.Add(newWaypoint);
        navInfo.activeWaypointIndex = navInfo.waypoints.Count-1;
        PatrolInit();
    }
    public void AdvanceWaypoint()
    {
        if(navInfo.activeWaypoint && navInfo.activeWaypoint.activateWhenLeaving)
            navInfo.activeWaypoint.activateWhenLeaving.Activate();
        // The random choice can pick the current index again. The ordered increment relies on the
        // activeWaypoint getter to wrap.
        if (navInfo.patrolRandomly)
            navInfo.activeWaypointIndex = Random.Range(0, navInfo.waypoints.Count);
        else
            navInfo.activeWaypointIndex++;
        PatrolInit();
    }

    /// <summary>
    /// Without a target this immediately falls back to idle.
    /// </summary>
    protected virtual void ChaseInit()
    {
        if (debugThis)
            Debug.Log(name + " - ChaseInit", this);
        if (!target)
        {
            IdleInit();
            return;
        }
        if (nav && nav.isOnNavMesh)
        {
            nav.Resume();
            speed = stats.runSpeed;
        }
        state = States.chase;
    }

    /// <summary>
    /// The checks run in priority order, and only the first that matches acts each frame: drop the
    /// target, engage when in range, give up when too far, cross an off-mesh link, then move or
    /// pivot by mood.
    /// </summary>
    protected virtual void ChaseUpdate()
    {
        //Lose target and search for other opportunities
        if (!target || !target.targetable)
        {
            target = null;
            IdleInit();
        }
        //Is our target within striking range?
        else if (DistanceToTarget() <= stats.attackRange)
            EngageInit();
        //Is our target out of range?
        else if (DistanceToTarget() > visionRange * (isAngry ? 10 : 2))
        {
            target = null;
            IdleInit();
        }
        else if (nav && nav.enabled && nav.isOnOffMeshLink)
            Traverse();
        //Second in the line of behaviours, chase as the target as normal
        else if (nav && nav.enabled && stats.mood == Moods.aggressive)
        {
            // The path is only recomputed once the target has moved more than 1 unit from the
            // current destination, rather than every frame.
            if (Vector3.Distance(target.pos, dest) > 1)
                dest = target.pos;
            nav.Resume();
            
        }
        else if (nav && nav.enabled && stats.mood == Moods.defensive)
        {
            // Defensive enemies hold position by pinning their destination to where they stand,
            // and turn toward the target instead.
            if (Vector3.Distance(transform.position, dest) > 1)
                dest = transform.position;
            fwd = Vector3.MoveTowards(fwd, FlatVectorToTarget(), Time.deltaTime * stats.pivotSpeed);
            
        }
    }

    ///<summary>Runs to the target's last known position, looking for a target on the way.</summary>
    IEnumerator CheckLastKnownPos(Vector3 lastKnownPos)
    {
        // Goes inactive first so Update runs no state logic while this loop drives the agent. A
        // target found on the way ends the run, and IdleInit then hands off to chase because a
        // target is now held.
        if (!nav)
            yield break;
        if (debugThis)
            Debug.Log(name + " - Target lost - checking last known pos", this);
        InactiveInit();
        speed = stats.runSpeed;
        dest = lastKnownPos;
        while (nav.isOnNavMesh && nav.remainingDistance > 0.1f)
        {
            yield return null;
            if (SearchForTarget())
                break;
        }

        IdleInit();
    }

    /// <summary>
    /// Stops the agent but sets walk speed, which the backing-off Warp in EngageUpdate uses.
    /// </summary>
    protected virtual void EngageInit()
    {
        if (debugThis)
            Debug.Log(name + " - EngageInit", this);
        if (nav && nav.isOnNavMesh)
        {
            nav.Stop();
            speed = stats.walkSpeed;
        }

        state = States.engage;
    }

    /// <summary>
    /// Backing off and the later checks are not exclusive: the enemy can step back and still attack
    /// or chase in the same frame.
    /// </summary>
    protected virtual void EngageUpdate()
    {
        //Cancel engagement if the target gets too close
        if (target && nav && DistanceToTarget()<stats.attackRange * 0.9f)
        {
            // Steps backward by speed times frame time, so at walkSpeed 1 it retreats 1 unit a
            // second. For example, with attackRange 5 this happens under 4.5 units. A Speed of -2
            // drives the backpedal blend.
            if (nav && nav.isOnNavMesh)
                nav.Warp(pos -= fwd * speed * Time.deltaTime);
            anim.SetFloat("Speed",-2);
        }
        // My target is no longer targetable, or it has moved outside of my direct line of sight
        if (!target || !target.targetable || (!isAngry && stats.requireLOS && 
                                              Physics.Linecast(head.pos, target.head.pos, visionMask)))
        {
            target = null;
            IdleInit();
        }
        //Second priority, is my target too far away?
        else if (DistanceToTarget() > stats.attackRange)
            ChaseInit();
        else if (stats.loseTargetBehind && !isAngry && AngleToTarget() > 160)
        {
            target = null;
            if (head)
                SparklerManager.Emit("ConfusedGlyph", head.pos + Vector3.up * 0.7f);
            InactiveInit("Confused", 1f);
        }
        //Third, try to attack
        else if (attackCooldown <= 0 && (!(this is RhinoBeetleScript) || AngleToTarget() < 20) )
            AttackInit();
        else
        {
            //Lastly, pivot to face target if we didn't do anything above
            if (stats.pivotEngaging)
                FaceTarget();
        }
        
    }

    /// <summary>
    /// The Attack trigger starts the animation. AttackEnd later rolls a fresh cooldown and returns
    /// to engage.
    /// </summary>
    protected virtual void AttackInit()
    {
        if (debugThis)
            Debug.Log(name + " - AttackInit", this);
        if (isDead)
        {
            InactiveInit();
            return;
        }
        state = States.attack;
        anim.SetTrigger("Attack");
        if (!stats.alwaysAngry)
            isAngry = false;
        if (nav)
            nav.Stop();
    }

    /// <summary>
    /// The enemy stays in attack until AttackEnd runs and leaves early only if the target is lost.
    /// </summary>
    protected virtual void AttackUpdate()
    {
        if (target == null)
        {
            IdleInit();
        }else if (stats.pivotAttacking)
            FaceTarget();
    }

    protected virtual void AttackEnd()
    {
        RollAttackCooldown();
        EngageInit();
    }

    /// <summary>
    /// The base overload stops the agent in place. It does not cancel pending Invokes, while the
    /// overloads below do.
    /// </summary>
    protected virtual void InactiveInit()
    {
        if (debugThis)
            Debug.Log(name + " - InactiveInit", this);

        if (nav && nav.isOnNavMesh )
        {
            dest = pos;
            nav.Stop();
        }
        state = States.inactive;
    }
    /// <summary>
    /// CancelInvoke drops every pending Invoke on this component, such as a scheduled IdleInit or
    /// StunRecover, before the new animation starts. forcePlay cross-fades straight to the state
    /// instead of setting a trigger.
    /// </summary>
    public virtual void InactiveInit(string animTrigger, bool forcePlay)
    {
        CancelInvoke();
        InactiveInit();
        if (forcePlay)
            anim.CrossFade(animTrigger, 0.1f);
        else
            anim.SetTrigger(animTrigger);
    }

    /// <summary>
    /// IdleInit is invoked by name, so renaming that method would break the timed return without a
    /// compile error.
    /// </summary>
    protected virtual void InactiveInit(float inactiveTime)
    {
        CancelInvoke();
        InactiveInit();
        Invoke("IdleInit", inactiveTime);
    }

    protected virtual void InactiveInit(string animTrigger, float inactiveTime)
    {
        InactiveInit(animTrigger, false);
        Invoke("IdleInit", inactiveTime);
    }

    /// <summary>
    /// Sets the enemy inactive for the whole launch. The landing sequence ends in FlybackEnd.
    /// </summary>
    protected Coroutine Flyback(Vector3 dir)
    {
        if (debugThis)
            Debug.Log(name+ " - Flyback()", this);
        return StartCoroutine(DoFlyback(dir));
    }

    IEnumerator DoFlyback(Vector3 dir)
    {
        InactiveInit();
        anim.SetTrigger("BeginFlyback");
        cc.enabled = true;
        vulnerable = false;
        
        if (this is SpinnerScript && rb)
            rb.isKinematic = true;
        //Moving rigidbodies != complete control
        if(nav && nav.isOnNavMesh)
            nav.updatePosition = nav.updateRotation = false;
        if(nav && nav.isOnNavMesh)
            nav.Stop();
        fwd = -dir.Flat();
        // The launch velocity is built in local space, 6–10 up and 7–13 backward, and then rotated
        // by `rot` and scaled by flybackForceMultiplier.
        var vel = rot * new Vector3(0, Random.Range(6f, 10f), Random.Range(-7f, -13f));
        vel *= stats.flybackForceMultiplier;
        var timeOut = 0f;
        do
        {
            yield return null;
            //Failsafe - if it's been a while, die
            timeOut += Time.deltaTime;
            if (timeOut > 10)
                DieFromFlyback();
            if (cc.enabled)
                cc.Move(vel * Time.deltaTime);
            // Each frame the velocity keeps (1 - frame time) of itself and gains three times
            // gravity, so the arc drops faster than a plain physics fall.
            vel *= 1 - Time.deltaTime;
            vel += Physics.gravity * Time.deltaTime * 3f;
        } while (!cc.isGrounded || timeOut < 0.5f);
        anim.SetTrigger("EndFlyback");
    }
    
    /// <summary>
    /// Undoes the flyback setup. Warp re-syncs the agent to where the enemy landed; if that spot is
    /// not on the NavMesh the enemy dies instead of being left stranded.
    /// </summary>
    [UsedImplicitly] void FlybackEnd()
    { 
        cc.enabled = false;
        vulnerable = true;

        if (this is SpinnerScript && rb)
            rb.isKinematic = false;
        if (nav)
        {
                nav.updatePosition = nav.updateRotation = true;
                nav.Warp(transform.position);
                if (nav.isOnNavMesh) 
                {
                    nav.Resume();
                    IdleInit();
                }
                else DieFromFlyback();
        }
        else
            IdleInit();
    }

    /// <summary>
    /// Poltos that die this way also count toward a separate stat before the normal death.
    /// </summary>
    void DieFromFlyback()
    {
        if (this is NewPoltoScript) CheevoManager.IncrementStat(eStats.PoltosFlybacked);
        Die();
    }

    //Not a state that's waited for, an action that enemies take
    protected Coroutine Traverse()
    {
        if (debugThis)
            Debug.Log(name + " - Traverse()", this);
        return StartCoroutine(DoTraverse());
    }
    /// <summary>
    /// InactiveInit runs before the first yield, so the state is already inactive on the next frame
    /// and the per-state updates stop calling Traverse again.
    /// </summary>
    IEnumerator DoTraverse()
    {
        InactiveInit();
        rootMotion = true;
        nav.updatePosition = nav.updateRotation = false;
        // This assumes the link has a Traversable component; its start or end is chosen by which
        // one AtStart reports the enemy is at.
        var trav = nav.currentOffMeshLinkData.offMeshLink.GetComponent<Traversable>();
        var atStart = trav.AtStart(pos);
        Vector3 traverseAlign;
        if (atStart)
            traverseAlign = (trav.end.position - trav.start.position).Flatten();
        else
            traverseAlign = (trav.start.position - trav.end.position).Flatten();

        // The enemy slides toward its end of the link at 1 unit a second while turning at 5
        // radians a second, until its facing is within 1° of the crossing direction.
        while (Vector3.Angle(fwd, traverseAlign) > 1)
        {
            if(debugThis)
                Debug.Log(name + " is aligning to traverseAlign...");
            pos = Vector3.MoveTowards(pos, atStart ? trav.start.position : trav.end.position, Time.deltaTime);
            fwd = Vector3.RotateTowards(fwd, traverseAlign, Time.deltaTime * 5, 0);
            yield return null;
        }

        fwd = traverseAlign;
        if(debugThis)
            Debug.Log(name +" FWD " + fwd + " now equals traverse align " + traverseAlign);
        // Root motion from this animation carries the enemy across. TraverseCallback finishes the
        // link afterwards.
        anim.CrossFade(trav.GetAnimName(atStart), 0.1f);
    }

    [UsedImplicitly] void TraverseCallback()
    {
        if (debugThis)
            Debug.Log(name + " - TraverseCallback()", this);
        rootMotion = false;
        // CompleteOffMeshLink hands the agent back to normal path-following before position and
        // rotation updates are turned on again.
        nav.CompleteOffMeshLink();
        nav.updatePosition = nav.updateRotation = true;
        IdleInit();
    }

    protected Coroutine Charge()
    {
        if (debugThis)
            Debug.Log(name + " - Charge()", this);
        return StartCoroutine(DoCharge());
    }

    /// <summary>
    /// InactiveInit stops the agent, so Resume is needed for the charge to move.
    /// </summary>
    IEnumerator DoCharge()
    {
        InactiveInit("Charge", false);
        nav.Resume();
        var chargeTimer = 4f;
        var normalSpeed = speed;
        // Speed doubles and then grows by 0.2 each 0.1-second tick for at most 40 ticks (4
        // seconds). For example, a speed of 2 starts at 4 and can reach 12. The speed from before
        // the charge is restored afterwards.
        speed *= 2f;
        if (shield)
            shield.weapon.Enable();
        while (target && chargeTimer > 0 && DistanceToTarget() > stats.attackRange)            
        {
            dest = target.pos;
            chargeTimer -= 0.1f;
            speed += 0.2f;
            yield return new WaitForSeconds(0.1f);
        }

        speed = normalSpeed;
        if (shield)
            shield.weapon.Disable();
        if (target)
            AttackInit();
        else
            IdleInit();
    }

    protected Coroutine Pounce()
    {
        if (debugThis)
            Debug.Log(name + " - Pounce()", this);
        return StartCoroutine(DoPounce());
    }

    /// <summary>
    /// The collider is off and root motion drives the leap. The enemy keeps facing its target while
    /// it stays inactive, and both are restored once something else changes the state.
    /// </summary>
    IEnumerator DoPounce()
    {
        rootMotion = true;
        col.enabled = false;
        InactiveInit("Pounce", false);
        while (state == States.inactive)
        {
            FaceTarget();
            yield return null;
        }

        col.enabled = true;
        rootMotion = false;
    }

    #endregion Enemy State Machine

    #region Lower Level Methods (private, support methods)

    /// <summary>
    /// Returns true when a target is found. A successful find also calls TargetFound, which changes
    /// state.
    /// </summary>
    protected virtual bool SearchForTarget()
    {
        var lastT = target;
        //If we're searching for a target, the player must be our default first choice
        if (targetGroups.player && Player.instance && Player.instance.targetable)
        {
            //Does our foe hate the player? Can they see him?
            if (EvaluateTarget(Player.instance) ||
                Vector3.Distance(pos, Player.instance.pos) < Player.instance.noiseLevel * stats.hearingMultiplyer)
            {
                //If they can do they hate and kill him
                TargetPlayer(false);
                return true;
            }
        }
        //Go through the list of enemy groups checking for potential targets
        foreach (var potentialTarget in potentialTargets)
        foreach (var potentialHate in potentialTarget)
        {
            if (EvaluateTarget(potentialHate))
            {
                TargetFound(potentialHate, true);
                return true;
            }
        }

        // EvaluateTarget always clears `target`, so the target held before the search is put back
        // when nothing is found.
        target = lastT;
        return false;
    }

    //Should only be run inside SearchForTarget
    bool EvaluateTarget(WEntity e)
    {
        target = e;
        if (DistanceToTarget() < visionRange)
            if (isAngry || AngleToTarget() < stats.visionCone)
                if (target.targetable)
                    if (!stats.requireLOS || !Physics.Linecast(head.pos, e.head.pos, visionMask))
                    {
                        target = null;
                        return true;
                    }

        target = null;
        return false;
    }

    /// <summary>
    /// With withAnger false this also clears any existing anger.
    /// </summary>
    public virtual void TargetPlayer(bool withAnger)
    {
        isAngry = withAnger;
        TargetFound(Player.instance, true);
    }

    /// <summary>
    /// Ignored when dead. The group is alerted only when alertGroup is true.
    /// </summary>
    public virtual void TargetFound(WEntity e, bool alertGroup)
    {
        if (isDead)
            return;
        target = e;
        if (head)
            SparklerManager.Emit("SurpriseGlyph", head.pos + Vector3.up * 0.8f);
        if (sound)
            sound.Play("TargetSpotted");
        if (debugThis)
            Debug.Log("Target acquired: " + target.name, this);
        if (group && alertGroup)
            group.Alert(target);

        // A sleeping enemy wakes instead of chasing straight away.
        if (state == States.sleep)
            SleepEnd();
        else
            ChaseInit();
    }

    /// <summary>
    /// Does nothing when there is no target, so it is safe to call in any state.
    /// </summary>
    protected virtual void FaceTarget()
    {
        if (target)
            fwd = Vector3.RotateTowards(fwd, FlatVectorToTarget(), Time.deltaTime * stats.pivotSpeed, 0);
    }

    #region Targeting Methods

    /// <summary>
    /// float.MaxValue with no target makes every "within range" test fail.
    /// </summary>
    protected float DistanceToTarget() => (target) ? Vector3.Distance(target.pos, pos) : float.MaxValue;
    /// <summary>
    /// Assumes Player.instance exists, as do the culling, root-motion and camera-shake paths that
    /// call it.
    /// </summary>
    protected float DistanceToPlayer() => Vector3.Distance(Player.instance.pos, pos);
    protected Vector3 VectorToPlayer() => Player.instance.pos - pos;
    protected Vector3 VectorToTarget() => target.pos - pos;
    protected Vector3 FlatVectorToTarget() => VectorToTarget().Flat();

    /// <summary>
    /// navHit receives the point sampled along the current path at up to `dist`. The result is true
    /// only if that call returns true and the point lies within `range` of the target.
    /// </summary>
    protected bool IsTargetAtNavDistance(float dist, float range = 1)
    {
        if (nav.SamplePathPosition(-1, dist, out navHit))
            if (Vector3.Distance(navHit.position, target.pos) < range)
                return true;
        return false;
    }


    /// <summary>
    /// Unsigned, 0–180, and measured on the full 3D vector, so height difference adds to the angle.
    /// </summary>
    protected float AngleToTarget()
    {
        return Vector3.Angle(fwd, VectorToTarget());
    }

    /// <summary>
    /// Worked values for a level target: straight ahead gives 90, directly left or right gives 0,
    /// and directly behind gives -90.
    /// </summary>
    protected float SignedAngleToTarget()
    {
        float angle = Vector3.Cross(-transform.right, VectorToTarget().normalized).y * 90;
        if(debugThis)
            Debug.Log("SignedAngleToTarget: " + angle, this);
        return angle;
    }

    /// <summary>
    /// Uses the target's position in local space: 0 straight ahead, positive to the right, ±π
    /// behind. For example, local (1, 0, 1) gives π/4.
    /// </summary>
    protected float SignedRadiansToTarget()
    {
        Vector3 localPos = transform.InverseTransformPoint(target.pos);
        return Mathf.Atan2(localPos.x, localPos.z);
    }

    /// <summary>
    /// The ray starts 1 unit from the head toward the target.
    /// </summary>
    protected Ray VisionRayToTarget()
    {
        return new Ray(head.pos + VectorToTarget().normalized, target.head.pos - head.pos);
    }

    #endregion Targeting Methods

    #region Cam Shake Methods

    /// <summary>
    /// The parameterless overloads exist for animation events. Shakes only happen within 20 units
    /// of the player.
    /// </summary>
    [UsedImplicitly] void ShakeCam() =>                ShakeCam(0.2f, 0.2f);
    void ShakeCam(float duration = 0.2f, float intensity = 0.2f)
    {
        if (DistanceToPlayer() < 20) CamRig.Shake(duration, intensity);
    }

    [UsedImplicitly] void ShakeCamBig() =>              ShakeCamBig(0.6f, 1f);
    void ShakeCamBig(float duration = 0.6f, float intensity = 1f)
    {
        if (DistanceToPlayer() < 20) CamRig.Shake(duration, intensity);
    }

    #endregion Cam Shake Methods

    #region Animation Methods

    /// <summary>
    /// Freezes the animator for the given time, then sets its speed to 1.
    /// </summary>
    public void PauseAnim(float seconds)
    {
        StartCoroutine(AnimStopper(seconds));
    }

    IEnumerator AnimStopper(float seconds)
    {
        anim.speed = 0;
        yield return new WaitForSeconds(seconds);
        anim.speed = 1;
    }

    /// <summary>
    /// Dust and sound only play when the agent moves faster than about 0.32 units a second (0.1
    /// squared).
    /// </summary>
    protected virtual void Footstep()
    {
        if (nav)
            if (nav.velocity.sqrMagnitude > 0.1f)
            {
                SparklerManager.Emit("DustPuff", transform.position, 1);
                sound.Play("Footstep");
            }
    }

    /// <summary>
    /// Animation events can switch pivoting during an attack, and AttackUpdate reads the flag.
    /// </summary>
    [UsedImplicitly]
    void PivotAttackingOn() => stats.pivotAttacking = true;
    [UsedImplicitly]
    void PivotAttackingOff() => stats.pivotAttacking = false;

    protected void HeadIKOn() => headIK = true;
    protected void HeadIKOff() => headIK = false;
    protected void HandIKOn() => handIK = true;
    protected void HandIKOff() => handIK = false;

    protected void RootMotionOn() => rootMotion = true;
    protected void RootMotionOff() => rootMotion = false;

    protected void Vulnerable() => vulnerable = true;
    protected void Invulnerable() => vulnerable = false;

    /// <summary>
    /// Steps the facing vector toward the flat direction to the target, by pivotSpeed per second.
    /// </summary>
    [UsedImplicitly]
    void PivotTowardsTarget()
    {
        fwd = Vector3.MoveTowards(fwd, FlatVectorToTarget(), Time.deltaTime * stats.pivotSpeed);
    }

    #endregion Animation Methods

    #region Hurt and Death Methods

    /// <summary>
    /// Returns false for dead or invulnerable enemies and for raw damage of 0 or less. Damage that
    /// resistance reduces to 0 still counts as a hit: it returns true, flashes the enemy and
    /// cancels its weapon attack.
    /// </summary>
    public virtual bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
    {
        if (isDead || !vulnerable || damage <= 0)
            return false;

        if (fromPlayer) hitByPlayer = true;

        // Resistance is applied after the raw-damage check, so full resistance still gets past the
        // early return.
        damage = ApplyResistance(damage, type);
        stats.hp -= damage;
        if (sound)
            sound.Play("Hurt");
        if (myWeapon)
            myWeapon.EndAttack();
        StartCoroutine(RedFlash());
        if (stats.hp <= 0)
        {
            Die();
            return true;
        }
        // Being hit with no target makes the enemy angry, which widens its next search enough to
        // likely spot the attacker.
        if(!target)
            isAngry = true;
        // Reactions are exclusive: flyback wins, then flinch, then an immediate counter-attack.
        if (stats.flysBackOnHurt)
            Flyback(dir);
        else if (stats.canFlinch)
            anim.SetTrigger("Flinch");
        else
            AttackInit();
        return true;
    }

    /// <summary>
    /// Called from Hurt, flyback failures and subclasses. The membership check makes a second call
    /// return early, because this method removes the enemy from the list.
    /// </summary>
    protected virtual void Die()
    {
        if (!enemies.Contains(this))
        {
            Debug.LogWarning(name + " is calling its Die() func but it will be skipped as it isn't contained in the enemies list.");
            return;
        }
        if (sound)
            sound.Play("Death");
        anim.ResetTrigger("Flinch");
        HeadIKOff();
        DropWeapon();
        DropPickups();
        CancelInvoke();
        // StopAllCoroutines ends flyback, traverse, charge and culling coroutines. RedFlash and
        // CleanUpCorpse are started after it so they survive.
        StopAllCoroutines();
        StartCoroutine(RedFlash());
        
        if (GetComponentInChildren<Hat>())
            GetComponentInChildren<Hat>().Deactivate();

        target = null;
        stats.hp = 0;
        targetable = false;
        
        enemies.Remove(this);
        RemoveFromTypeLists();
        if (cc)
            cc.enabled = false;
        if (col)
            col.enabled = false;
        if (poi)
            poi.enabled = false;
        if (nav)
            nav.enabled = false;
        InactiveInit("Die", false);
        StartCoroutine(CleanUpCorpse());

        if (hitByPlayer)
        {
            CheevoManager.IncrementStat(eStats.EnemiesKilled);
            CheevoManager.IncrementStat(eStats.EnemiesKilled_NoDamage);
        }
    }

    /// <summary>
    /// The skull appears 1.5 seconds after death. After 18 more seconds the corpse waits until
    /// `ren` is not visible to any camera before it is disabled, which also runs OnDisable.
    /// </summary>
    IEnumerator CleanUpCorpse()
    {
        yield return new WaitForSeconds(1.5f);
        SparklerManager.Emit("DeathSkull", anim.rootPosition, 1);
        yield return new WaitForSeconds(18);
        while (ren.isVisible)
            yield return null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets _FlashPower to 1 and fades it to 0 over 0.5 seconds, because t drops by twice the frame
    /// time. Materials whose name contains "Shield" are left alone.
    /// </summary>
    IEnumerator RedFlash()
    {
        foreach (var r in rens)
        {
            if (!r)
                break;
            foreach (var m in r.materials)
                if (!m.name.Contains("Shield"))
                    if(m.HasProperty("_FlashPower"))
                    m.SetFloat("_FlashPower", 1);
        }

        // t is clamped at 0 so the last frame writes exactly 0.
        var t = 1f;
        while (t > 0)
        {
            t -= Time.deltaTime * 2;
            if (t < 0)
                t = 0f;
            foreach (var r in rens)
            {
                if (!r)
                    break;
                foreach (var m in r.materials)
                    if (!m.name.Contains("Shield"))
                        if(m.HasProperty("_FlashPower"))
                            m.SetFloat("_FlashPower", t);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Unlike RedFlash, this also resets shield materials.
    /// </summary>
    void SetFlashToZero()
    {
        foreach (var r in rens)
        {
            if (!r)
                break;
            foreach (var m in r.materials)
                if (m.HasProperty("_FlashPower"))
                    m.SetFloat("_FlashPower", 0);
        }
    }

    /// <summary>
    /// The Invoke is scheduled before the base InactiveInit, which does not cancel Invokes, so the
    /// recovery survives. A later trigger or timed InactiveInit would cancel it.
    /// </summary>
    protected virtual void Stun()
    {
        SparklerManager.Emit("StunStars", (head ? head.pos : pos) + Vector3.up);
        anim.SetTrigger("Stun");
        Invoke("StunRecover", 5f);
        InactiveInit();
        HeadIKOff();

        CheevoManager.IncrementStat(eStats.TimesStunned);
    }

    /// <summary>
    /// If the enemy has left the inactive state during the stun, recovery is skipped so it does not
    /// override the new state.
    /// </summary>
    protected virtual void StunRecover()
    {
        if (state != States.inactive)
            return;
        IdleInit();
        HeadIKOn();
    }

    #endregion Hurt and Death Methods

    #region Utility Methods

    ///<summary>Call external knockback events, hopefully adaptable to sources other than Flyback</summary>
    public virtual void Knockback(Vector3 dir)
    {
        // Does nothing for enemies that do not fly back.
        if (stats.flysBackOnHurt)
            Flyback(dir);
    }

    ///<summary>If an enemy has resistance to a particular type of damage, it will be reduced here. Called from Hurt() calls, so it functions for all damage aside from instakills.</summary>
    protected int ApplyResistance(int damage, DamageTypes type)
    {
        DamageResistance r;
        switch (type)
        {
            case DamageTypes.stab:r = resistances.stabResistance;
                break;
            case DamageTypes.slash:r = resistances.slashResistance;
                break;
            case DamageTypes.smash:r = resistances.smashResistance;
                break;
            default:return damage;
        }

        // Casting to int truncates: 7 with half gives 3, 5 with minor gives 4, and 7 with twice
        // gives 14. Damage types or resistance values not listed leave damage unchanged.
        switch (r)
        {
            case DamageResistance.minor:damage = (int)(damage * 0.9f);//10% less
                break;
            case DamageResistance.half: damage = (int)(damage * 0.5f);//50% less
                break;
            case DamageResistance.major: damage = (int)(damage * 0.1f);//90% less
                break;
            case DamageResistance.full: damage = 0;
                break;
            case DamageResistance.twice: damage = (int)(damage * 2.0f);//100% more
                break;
        }
        return damage;
    }

    protected void DropPickups()
    {
        // An empty droppables array skips the chance roll entirely.
        if (dropInfo.droppables.Length == 0)
            return;
        // Random.Range(int,int) returns 0-99, so a dropChance of 50 gives 50 in 100. A dropChance
        // of 100 always drops.
        if (Random.Range(0, 100) < dropInfo.dropChance)
        {
            // Each drop is a random prefab, placed one unit up with up to 0.5 units of scatter and
            // a random rotation.
            for (var i = 0; i < dropInfo.dropCount; i++)
                Instantiate(dropInfo.droppables[Random.Range(0, dropInfo.droppables.Length)],
                    transform.position + transform.up + Random.insideUnitSphere * 0.5f,
                    Random.rotation);
        }

    }

    /// <summary>
    /// A held weapon takes priority over natural weapons. natWeps is null until Start runs, hence
    /// the null check.
    /// </summary>
    protected virtual void EnableWeapon()
    {
        if (isDead) return;

        if (myWeapon)
            myWeapon.StartAttack();
        else if (natWeps != null)
            foreach (var n in natWeps)
                n.Enable();
    }

    protected virtual void DisableWeapon()
    {
        if (myWeapon)
            myWeapon.EndAttack();
        else if (natWeps != null)
            foreach (var n in natWeps)
                n.Disable();
    }

    /// <summary>
    /// The scale is stored after InitEnemyEquip and before the multiplier, so DropWeapon returns
    /// the weapon to its equipped size.
    /// </summary>
    protected virtual void PickupWeapon(NewWeapon weapon, Transform parent)
    {
        myWeapon = weapon;
        weapon.InitEnemyEquip(parent, this, stats.friendlyFire);
        myWeapon.doNotUidTrack = true;
        originalWeaponScale = myWeapon.transform.localScale;
        myWeapon.transform.localScale *= stats.weaponScaleMultiplier;
    }

    /// <summary>
    /// The held weapon's scale is restored and its attack ended before it is destroyed or turned
    /// into a pickup. The reference is then cleared so EnableWeapon falls back to natural weapons.
    /// </summary>
    protected virtual void DropWeapon()
    {
        if (myWeapon)
        {
            myWeapon.transform.localScale = originalWeaponScale;
            myWeapon.EndAttack();
            if(stats.destroyWepOnDrop)
                Destroy(myWeapon.gameObject);
            else
                myWeapon.InitPickup(true);
            myWeapon = null;
        }

        if (natWeps != null)
            foreach (var n in natWeps)
                n.Disable();
    }

    /// <summary>
    /// A hit on the shield makes the enemy counter-attack unless it is already attacking.
    /// </summary>
    public virtual void ShieldHit()
    {
        if (state != States.attack)
            AttackInit();
    }

    /// <summary>
    /// Available from the inspector's context menu. The int overload gives whole-degree yaws from 0
    /// to 359.
    /// </summary>
    [ContextMenu("Random Rotation")]
    protected void RandomRotation()
    { 
        transform.rotation = Quaternion.Euler(Vector3.up*Random.Range(0,360)); 
    }

    /// <summary>
    /// Overwrites patrolRandomly for the whole route, and does not change the current state.
    /// </summary>
    public void AddWaypointSet(WaypointSet ws, bool patrolRandomly)
    {
        navInfo.patrolRandomly = patrolRandomly;
        foreach (var waypoint in ws.GetWaypoints())
            if (!navInfo.waypoints.Contains(waypoint))
                navInfo.waypoints.Add(waypoint);
    }

    /// <summary>
    /// Blends from the material's current emission colour to `c` over about one second of frame
    /// time, writing the colour every frame.
    /// </summary>
    protected IEnumerator LerpEmissionColour(Material m, Color c)
    {
        var startCol = m.GetColor("_EmissionColor");
        var t = 0f;
        while (t < 1)
        {
            m.SetColor("_EmissionColor", startCol.LerpTo(c, t));
            t += Time.deltaTime;
            yield return null;
        }
    }

    #endregion Utility Methods
    
    #endregion Lower Level Methods (private, support methods)

}
