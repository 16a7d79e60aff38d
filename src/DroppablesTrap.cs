/*
 * On activation, rolls dropCount times, and on each success spawns a randomly picked prefab from
 * droppables near this object.
 */
using UnityEngine;

public class DroppablesTrap : Trap
{
    [Header("Droppables")]
    public GameObject[] droppables;

    [Tooltip("The amount of the droppables that will spawn")]
    [Range(0, 5)]
    public float dropCount;

    [Tooltip("A perctange chance for the droppable to actually drop.")]
    [Range(0, 100)]
    public float dropChance = 50f;



    public override void Activate()
    {
        if(droppables.Length > 0)
        {
            // dropCount is a float, so the loop runs ceil(dropCount) times. Example: 2.5 gives i =
            // 0, 1, 2, which is three rolls.
            for(int i = 0; i < dropCount; i++)
            {
                // Random.Range with ints returns 0 to 99, so 0 never drops and 100 always drops.
                if(Random.Range(0, 100) < dropChance)
                {
                    // Empty slots can be picked like any other and are then skipped, which lowers
                    // the real drop rate.
                    GameObject thisDroppable = droppables[Random.Range(0, droppables.Length)];
                    if (thisDroppable)
                    {
                        // Spawns one unit along local up plus a random offset of up to one unit,
                        // with a random yaw of 0 to 359 whole degrees.
                        Instantiate(thisDroppable, transform.position + transform.up + (Random.insideUnitSphere * 1f), Quaternion.Euler(Vector3.up * Random.Range(0, 360)));
                    }
                }

            }
        }
    }
}
