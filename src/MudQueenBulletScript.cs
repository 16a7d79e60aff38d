/*
 * Bullets register in a static list while enabled. On Init, each flies a three-point arc to a
 * target through iTween, at speed 50 with linear easing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVia;

public class MudQueenBulletScript : WardenBehaviour {
    public static List<MudQueenBulletScript> bullets = new List<MudQueenBulletScript> ();

    private Vector3 targetPos;
    private readonly Vector3[] path = new Vector3[3];

    void OnEnable ()
    {
        bullets.Add (this);
    }

    void OnDisable ()
    {
        bullets.Remove (this);
    }

	/// <summary>
	/// With randomness on, the target leads the player by ten times finalVel, plus a random sphere
	/// offset passed through Flat and scaled by 10. The middle point rises 3.5 to 6.5 units; from
	/// (0,0,0) to (20,0,0) with a factor of 1, the peak sits at (10,5,0).
	/// </summary>
	public void Init(bool randomness = true)
	{
        if (randomness)
            targetPos = Player.instance.pos + Player.instance.finalVel * 10f + (UnityEngine.Random.insideUnitSphere).Flat () * 10f;
        else
            targetPos = Player.instance.pos;
        path[0] = pos;
        path[1] = (pos + targetPos) / 2f + Vector3.up * 5f * UnityEngine.Random.Range(0.7f, 1.3f);
        path[2] = targetPos;
        iTween.MoveTo(gameObject, iTween.Hash("path", path, "speed", 50, "easetype", "linear"));
	}
}
