/*
 * Holds one playthrough's saved state as a serializable object: progress counters, collected
 * items, per-form weapon lists, per-scene LevelSave data, progress flags and objectives. The
 * constructor gives every collection an empty instance and a random uid, and the save systems
 * stamp the date, time and version before writing it out.
 */
using System;
using System.Collections.Generic;
using SolriVia;

[Serializable]
public class GameSave {
    public string saveDate;
    public string saveTime;
    public string currentScene;
    public string version;
    public float gameCompletePercent;
    public int saveVersion;
    public int uid;
    public int numHealthUpgrades;
    public int activeWardenIndex;
    public int numMotes;
    public int hours;
    public int minutes;
    public int seconds;
    public List<int> collectables;
    public List<int> activatedLightObjects;
    public Dictionary<WardenForms, List<WeaponMemento>> weaponLists;
    public List<LoreLog> loreLogs;
    public Dictionary<string, LevelSave> levelSaves;
    public Dictionary<int, bool> progressFlags;
    public List<ObjectiveTrap.eObjectives> objectives;
    public List<ObjectiveTrap.eObjectives> completedObjectives;
    public string lastCampfireScene;
    public string lastCampfireSpawnPoint;

    public GameSave() {
        uid = UnityEngine.Random.Range (0,Int32.MaxValue); // Note: Int64 is not serializable by FullSerializer
        // The PC reader only loads files whose name starts with saveSystemVersion, so this takes
        // that constant.
        saveVersion = SaveSystem.saveSystemVersion;
        // WriteSave in every save system returns early while this is empty, so a new game is not
        // written until a campfire scene is recorded.
        lastCampfireScene = string.Empty;
        collectables = new List<int>();
        activatedLightObjects = new List<int>();
        weaponLists = new Dictionary<WardenForms, List<WeaponMemento>>();
        loreLogs = new List<LoreLog>();
        levelSaves = new Dictionary<string, LevelSave>();
        progressFlags = new Dictionary<int, bool>();
        objectives = new List<ObjectiveTrap.eObjectives>();
        completedObjectives = new List<ObjectiveTrap.eObjectives>();
    }

    public string playtime {
        get {
            // Each part is padded to two digits, e.g. 1 h 5 min 9 s gives "01:05:09"; hours above
            // 99 simply widen.
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
    }

}
