using UnityEngine;

/// <summary>
/// A step-once maze of TileMazeTile children: it is solved when every tile has been stepped on, and broken (then
/// reset) when one is stepped on twice. Its traps fire when it is solved.
/// </summary>
public class TileMaze : TrapTrigger
{
	[Tooltip("Seconds a broken maze stays broken before its tiles reset")]
	public float resetDelay = 2f;

	TileMazeTile[] tiles
	{
		get { return GetComponentsInChildren<TileMazeTile>(); }
	}

	/// <summary>A tile was stepped on: with every tile stepped on, the maze is solved.</summary>
	public void CheckState()
	{
		foreach (TileMazeTile tile in tiles)
			if (!tile.steppedOn)
				return;
		foreach (TileMazeTile tile in tiles)
		{
			tile.solved = true;
			tile.SolvedMaze();
		}
		ActivateTraps();
	}

	/// <summary>A tile was stepped on twice: every tile breaks, and resets after the delay.</summary>
	public void BreakTiles()
	{
		foreach (TileMazeTile tile in tiles)
			tile.BreakAllTiles();
		Invoke("ResetTiles", resetDelay);
	}

	void ResetTiles()
	{
		foreach (TileMazeTile tile in tiles)
			tile.ResetTile();
	}
}
