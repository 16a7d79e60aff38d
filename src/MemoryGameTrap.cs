/*
 * Colours itself from its material's _Tint and, when activated, submits itself to the active
 * MemoryGameManager and bursts 15 to 19 particles of that colour.
 */
using UnityEngine;

public class MemoryGameTrap : Trap {
    [HideInInspector]
    public Color myColour;
    private Shuriken shuriken;

    void Start () {
        myColour = GetComponent<Renderer>().material.GetColor("_Tint");
        shuriken = GetComponentInChildren<Shuriken>();

        if (shuriken) shuriken.ps.startColor = myColour;
    }

    public override void Activate () {
        if (MemoryGameManager.instance)
            MemoryGameManager.instance.SubmitElement (this);

        if (shuriken) 
            shuriken.ps.Emit (Random.Range(15,20));
    }
}
