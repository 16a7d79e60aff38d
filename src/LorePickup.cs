/*
 * A pickup that, if it has a lore XML, saves that log and shows the lore popup. It then fires its
 * linked trap and disappears half a second later. It also updates the lore achievement stats.
 */
using UnityEngine;

public class LorePickup : UIDCollectable {

    [Tooltip("Simply assign the lore XML file you want this pickup to add.")]
    public TextAsset xmlFile;
    [ReadOnly]
    public Trap onCollectTrap;

    protected override void Start () {
        base.Start();
        StartCoroutine(CullSoapbox(30));
	}

    public override void Collect () {
        base.Collect();
        uGUI.guiSounds.Play("PaperFleck");
        if (xmlFile) {
            SaveSystem.CollectLoreLog(xmlFile);
            PopInDisplay.ShowLore();
            uGUI.guiSounds.Play("PaperFleck");
        }
        // Removing the collider at once stops more triggers during the half second before the
        // object is destroyed.
        Destroy(col);
        // This runs whether or not an XML file was assigned.
        onCollectTrap.Activate();
        Destroy(gameObject, 0.5f);
        // Total lore is set from the saved log count rather than incremented, so it always matches
        // the save state.
        SolriVia.CheevoManager.SetStat(SolriVia.eStats.totalLoreLogsFound, SaveSystem.state.loreLogs.Count);
        SolriVia.CheevoManager.IncrementStat(SolriVia.eStats.secretLoreLogsFound);
    }
}
