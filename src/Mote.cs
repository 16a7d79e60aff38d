/*
 * A currency pickup whose enum value is added to Player.motes when collected. It also bumps two
 * stats, plays effects and sound, and destroys itself straight away.
 */
using UnityEngine;

public class Mote : UIDCollectable {

    /// <summary>
    /// Each member's numeric value is the amount of motes it grants.
    /// </summary>
    public enum MoteValue { _1 = 1, _100 = 100, _500 = 500, _1000 = 1000 };

    public MoteValue moteValue = MoteValue._1;
	
	protected override void Start () {
        transform.Rotate(Vector3.up * Random.Range(0,360)); // for aesthetic variation
        base.Start();
        StartCoroutine(CullSoapbox(10));
	}

    public override void Collect() {
        
        base.Collect();
        Player.motes += (int)moteValue;

        SolriVia.CheevoManager.IncrementStat(SolriVia.eStats.motesCollected);
        SolriVia.CheevoManager.IncrementStat(SolriVia.eStats.totalMotesFound);

        SolriVia.SparklerManager.Emit("MoteCollect", pos);
        // Speck count is 1 + value/50 using integer division, so _1 gives 1, _100 gives 3, _500
        // gives 11 and _1000 gives 21.
        SolriVia.SparklerManager.Emit("MoteCollectSpeck", pos, 1 + (int)moteValue / 50);
        uGUI.guiSounds.Play("MoteCollect");
        Destroy(gameObject);
    }
}
