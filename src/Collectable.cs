/*
 * Abstract base for pickups, where each subclass decides what happens when it is collected.
 */
using UnityEngine;

public abstract class Collectable : WardenBehaviour {
    public abstract void Collect();
}
