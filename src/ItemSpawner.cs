/*
 * While activated, waits secondsBetweenSpawns and then spawns a random item within a unit sphere
 * of this object, as long as fewer than maxSimultaneous spawned items still exist. The wait
 * restarts after each spawn. Destroyed items are pruned one per check, so capacity frees up as
 * items are removed. Spawned Holdables get applyHoldableID when it is positive.
 */
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Warden/Trap/Item Spawner")]
public class ItemSpawner : Trap
{
    #region DECLARATIONS

    [Tooltip("How many items will the spawner create before waiting for one to be destroyed?")]
    [Range(1, 5)]
    public int maxSimultaneous = 1;
    public float secondsBetweenSpawns = 4f;
    private float t;
    public GameObject[] itemsToSpawn;
    public bool rotateRandomly;
    public bool startActivated;
    [Tooltip("If this spawner creates any holdables they will be imprinted with this ID for puzzle purposes.")]
    public int applyHoldableID;
    private List<GameObject> itemsSpawned = new List<GameObject>();

    #endregion


    #region EVENTS
    void Start()
    {
        // Starting with a full timer means the first spawn after activation waits
        // secondsBetweenSpawns.
        t = secondsBetweenSpawns;
        if (startActivated)
            Activate();
    }


    void Update()
    {
        if (activated)
        {
            if (t < 0f)
            {
                foreach (GameObject item in itemsSpawned)
                {
                    // A destroyed GameObject compares equal to null. The break is needed because
                    // removing from a List during foreach would throw.
                    if (item == null)
                    {
                        itemsSpawned.Remove(item);
                        break;
                    }
                }

                // While full, t stays below zero, so the check reruns every frame until an item is
                // destroyed.
                if (itemsSpawned.Count < maxSimultaneous)
                {
                    Spawn();
                    t = secondsBetweenSpawns;
                }
            }
            else
                t -= Time.deltaTime;
        }
    }
    #endregion


    #region HELPERS

    void Spawn()
    {
        // Picks a random entry with an exclusive upper index; random rotation covers all three
        // axes.
        itemsSpawned.Add(Instantiate(itemsToSpawn[Random.Range(0, itemsToSpawn.Length)], transform.position + Random.insideUnitSphere, rotateRandomly ? Random.rotation : Quaternion.identity) as GameObject);
        Holdable imprint = itemsSpawned[itemsSpawned.Count - 1].GetComponent<Holdable>();
        if (imprint && applyHoldableID > 0)
            imprint.specialID = applyHoldableID;
    }
    #endregion
}
