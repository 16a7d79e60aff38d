/*
 * Tracks one tile of a TileMaze. A first step lights the tile and asks the parent to check the
 * maze. A second step on a lit tile breaks it and asks the parent to break the tiles. The parent
 * is found once in Start.
 */
using UnityEngine;

public class TileMazeTile : TrapTrigger
{
    public Color tileOff;
    public Color tileOn;
    public Color tileBroken;
    public float offEmissiveStr;
    public float onEmissiveStr;
    Renderer myRen;
    public bool steppedOn;
    public bool broken;
    public bool solved;
    bool canStepOn = true;
    TileMaze parent;

    void Start()
    {
        // Reading material gives this tile its own material instance, so colour changes affect
        // only this tile.
        myRen = transform.GetComponent<Renderer>();
        parent = GetComponentInParent<TileMaze>();
    }

    void OnTriggerEnter(Collider col)
    {
        // Solved or broken tiles ignore steps. canStepOn stops one stay on the tile from counting
        // more than once.
        if (!solved && !broken)
            if (col.tag == "Player" && canStepOn)
            {
                if (!steppedOn)
                {
                    myRen.material.SetColor("_EmissiveTint", tileOn);
                    myRen.material.SetFloat("_EmissiveStr", onEmissiveStr);
                    steppedOn = true;
                    parent.CheckState();
                }
                else if (steppedOn)
                {
                    myRen.material.SetColor("_EmissiveTint", tileBroken);
                    broken = true;
                    parent.BreakTiles();
                }
                // Set after either outcome, and cleared only when something exits, so the player
                // must leave and come back to step again.
                canStepOn = false;
            }
    }

    void OnTriggerExit(Collider col)
    {
        // Once solved is true, exits no longer re-enable stepping.
        if (!solved)
            canStepOn = true;
    }

    public void BreakAllTiles()
    {
        myRen.material.SetColor("_EmissiveTint", tileBroken);
        myRen.material.SetFloat("_EmissiveStr", onEmissiveStr);
        // A broken tile counts as not stepped on, and its emission stays at onEmissiveStr.
        steppedOn = false;
        broken = true;
    }

    public void ResetTile()
    {
        myRen.material.SetColor("_EmissiveTint", tileOff);
        myRen.material.SetFloat("_EmissiveStr", offEmissiveStr);
        steppedOn = false;
        broken = false;
        // Restores the full starting state, including stepping.
        canStepOn = true;
    }

    public void SolvedMaze()
    {
        myRen.material.SetColor("_EmissiveTint", tileOff);
        // Zero emission strength turns the glow off, whatever the tint.
        myRen.material.SetFloat("_EmissiveStr", 0);
    }
}
