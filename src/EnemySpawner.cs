/*
 * While activated, counts a timer down each frame. Whenever the timer is below zero, it drops a
 * dead enemy from its list and spawns a random prefab if fewer than maxConcurrentEnemies are
 * tracked; a spawn resets the timer. After enemySpawnLimit spawns it deactivates itself, which
 * also clears its count and its tracked list; a limit of 0 means no limit. Spawned enemies can be
 * given a waypoint set and a starting animation.
 */
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Warden/Trap/Enemy Spawner")]
public class EnemySpawner : Trap
{
    #region DECLARATIONS

    [Header("OBSOLETE, REF ONLY, USE PREFABS LIST BELOW")]
    [ReadOnly]
    public EnemyScript enemyPrefabToSpawn;
    [Header("Spawner Properties")]
    [Tooltip("Each time this spawner spawns, one of these prefabs will be used at random")]
    public EnemyScript[] prefabs;
    [Tooltip("Will wait for the number of 'alive' spawned enemies to drop below this before continuing spawning.")]
    [Range(1, 99)]
    public int maxConcurrentEnemies = 10;
    [Tooltip("Set to 0 for no limit")]
    [Range(0, 99)]
    public int enemySpawnLimit;
    [Tooltip("In seconds")]
    [Range(0, 99)]
    public float delayBetweenSpawns = 10f;
    [Tooltip("If raised enemies will be randomly rotated on the horizontal plane when spawned")]
    public bool randomRotation;
    [Tooltip("Upon activation the first enemy spawned will skip the delayBetweenSpawns time")]
    public bool spawnFirstInstantly;
    [Tooltip("If raised doesn't need to be manually activated")]
    public bool startActivated;
    [Header("Enemy Properties")]
    [Tooltip("(Optional) Set this trigger on the enemies' animators when they are spawned. E.g. display ambush animations.")]
    public string triggerAnim;
    [Tooltip("Uses the above triggerAnim to force play rather than set a trigger.")]
    public bool forceAnim;
    [Tooltip("(Optional) If included, spawned enemies will be given this set to patrol")]
    public WaypointSet waypointSet;
    [Tooltip("Will enemies spawned patrolling do so randomly?")]
    public bool patrolRandomly;
    private float t;
    private bool unlimited;
    private int numSpawned;
    private List<EnemyScript> spawnedEnemies = new List<EnemyScript>();

    #endregion

    #region #events

    void Start()
    {
        // Without spawnFirstInstantly, the first spawn waits a full delay. With it, t stays 0 and
        // the first activated frame takes it below zero, so the first enemy spawns at once.
        if (!spawnFirstInstantly)
          t = delayBetweenSpawns;

        // unlimited is set only here, so changing enemySpawnLimit to or from 0 later has no effect
        // on it.
        if (enemySpawnLimit == 0)
            unlimited = true;

        if(startActivated)
            Activate();
    }


    void Update()
    {
        if (activated)
        {
            t -= Time.deltaTime;

            if (t < 0f)
            {
                // Removes at most one dead enemy per check. The break is required because removing
                // from a List while enumerating it would throw.
                foreach (EnemyScript enemy in spawnedEnemies)
                {
                    if (enemy.isDead)
                    {
                        spawnedEnemies.Remove(enemy);
                        break;
                    }
                }

                // When the list is full, t is not reset, so the check repeats every frame until a
                // slot frees up.
                if (spawnedEnemies.Count < maxConcurrentEnemies)
                    Spawn();

                // Example: with a limit of 3, the third spawn makes numSpawned 3, which triggers
                // Deactivate. Deactivate zeroes the count, so a later reactivation allows three
                // more.
                if (!unlimited && numSpawned >= enemySpawnLimit)
                    Deactivate();
            }
        }
    }

    #endregion


    #region HELPERS

    public override void Deactivate()
    {
        numSpawned = 0;
        // After clearing, enemies from earlier runs no longer count toward maxConcurrentEnemies.
        spawnedEnemies.Clear();
        base.Deactivate();
    }

    void Spawn()
    {
        t = delayBetweenSpawns;
        numSpawned++;

        // Picks a random prefab with an exclusive upper index; random rotation uses a whole-degree
        // yaw from 0 to 359.
        EnemyScript spawn = (Instantiate(prefabs[Random.Range(0, prefabs.Length)].gameObject, transform.position, randomRotation ? Quaternion.Euler(Vector3.up * Random.Range(0, 360)) : transform.rotation) as GameObject).GetComponent<EnemyScript>();
        spawnedEnemies.Add(spawn);

        if (waypointSet)
        {
            spawn.AddWaypointSet(waypointSet, patrolRandomly);
        }

        // An empty triggerAnim skips InactiveInit, so the enemy starts normally.
        if (triggerAnim != string.Empty)
        {
            spawn.InactiveInit(triggerAnim, forceAnim);
        }
    }
    #endregion
}
