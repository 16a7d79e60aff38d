/*
 * Forwards a channel to its queen, passing left as 0 and right as 1 by the enum's order.
 */
using UnityEngine;
using SolriVia;

public class MudBossFlourishTarget : FlourishTarget
{
	public override void Channel()
    {
		this.myQueen.BulbChanneled((int)this.myLocator);
	}
	
	public enum locatorPosition
    {
		left,
		right
	}

    public MudQueenBossScript myQueen;

    public MudBossFlourishTarget.locatorPosition myLocator;
}
