/*
 * Maps each playable level to a display name, a Unity scene name and a level set, and resolves
 * lookups both ways. The eLevels enum keys a fixed static table; GetLevelInfo goes from enum to
 * Level, while the two FindLevel methods scan the table for a scene name and return the enum or
 * the Level. Misses never throw: they log a warning and fall back to NOLEVEL, null or a
 * placeholder Level built from the current scene.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Members take implicit values from 0 in declaration order, so NOLEVEL is also the default of any
/// unset eLevels field, and inserting a member anywhere but the end renumbers every later one,
/// changing the meaning of any stored integer value.
/// </summary>
public enum eLevels {
    /// <summary>
    /// Sentinel for "no known level"; it has no entry in the table, so GetLevelInfo falls back for
    /// it and FindLevelEnumFromSceneName returns it on a miss.
    /// </summary>
    NOLEVEL,
    s1_0_Intro_OpeningSeq,
    s1_1_Intro_FireShrine,
    s2_1_Sewer_Caves,
    s2_2_Sewer_TrainingChamber,
    s2_3_Sewer_Canals,
    s2_4_Sewer_Adjunct,
    s3_1_Town_HubWorld,
    s3_2_Town_GrainSilo,
    s3_3_Town_Shop,
    s3_4_Town_Traverse,
    s3_5_Town_GreatGateHouse,
    s3_6_Town_Chasm_Crossing,
    s3_7_Town_GrovePath,
    s5_1_Mine_PoltoVillage,
    s5_2_Mine_PyramidHub,
    s5_3_Mine_PyramidTrapWing,
    s5_4_Mine_PyramidTsarrIntro,
    s5_5_Mine_PyramidPotPuzzles,
    s5_6_Mine_PyramidTheStacks,
    s5_7_Mine_PyramidExterior,
    s5_8_Mine_MudCavern,
    s5_9_Mine_BossChamber,
    s6_1_GreatTree_Forest,
    s6_2_GreatTree_Sanctuary,
    s6_3_GreatTree_TreeInterior,
    s6_4_GreatTree_MushroomHouse,
    s6_5_GreatTree_TreeFloor5,
    s6_6_GreatTree_BossChamber,
    s6_7_GreatTree_VillaGrovePath,
    s6_8_GreatTree_Forest_Low,
    s6_9_GreatTree_Forest_Mid,
    s6_10_GreatTree_Forest_High,
    s6_11_GreatTree_Forest_TreeClimb,
    s6_12_GreatTree_WitchHouse,
    s7_1_Villa_Exterior,
    s7_2_Villa_CentralHub,
    s7_3_Villa_WaterWing,
    s7_4_Villa_Windmill,
    s7_5_Villa_LavaWing,
    s7_6_Villa_Furnace,
    s7_7_Villa_Bedroom,
    s7_8_Villa_Kitchens,
    s7_9_Villa_Sling,
    s7_10_Villa_SunRoom,
    s7_11_Villa_BossChamber,
    s8_1_Mountain_Gate,
    s8_2_Mountain_Waterfall,
    s8_3_Mountain_TheShrine,
    s8_4_Mountain_MeretianCamp,
    s8_5_Mountain_Cliffside,
    s8_6_Mountain_NyonaPeak,
    s9_1_BlackVoid,
    s9_2_Spirit_NyonaPeak,
    s99_1_PuzzleChamber_Statues
}

public static class LevelManager {
    /// <summary>
    /// Built once when the class is first used and never changed afterwards. Every eLevels member
    /// except NOLEVEL has exactly one entry, and every scene name is distinct, which lets the
    /// scene-name scans stop at the first match. Display names need not be unique: both
    /// tree-interior scenes show "The Towering Trunk", so a display name cannot identify a level.
    /// Entries without a set argument would default to NONE; the last three pass it explicitly.
    /// </summary>
    private static readonly Dictionary<eLevels, Level> levels = new Dictionary<eLevels, Level> {
        { eLevels.s1_0_Intro_OpeningSeq, new Level("The Marching Trail", "01-0-IntroSequence", eLevelSet.Intro) },
        { eLevels.s1_1_Intro_FireShrine, new Level("The Midnight Clearing", "01-1-IntroForest-FireShrine", eLevelSet.Intro) },
        { eLevels.s2_1_Sewer_Caves, new Level("The Sewer Caves", "02-1-Sewer-Caves", eLevelSet.Sewers) },
        { eLevels.s2_2_Sewer_TrainingChamber, new Level("The Training Hall", "02-2-Sewer-TrainingChamber", eLevelSet.Sewers) },
        { eLevels.s2_3_Sewer_Canals, new Level("The Sewer Canals", "02-3-Sewer-Canals", eLevelSet.Sewers) },
        { eLevels.s2_4_Sewer_Adjunct, new Level("The Sewer Adjunct", "02-4-Sewer-Adjunct", eLevelSet.Sewers) },
        { eLevels.s3_1_Town_HubWorld, new Level("The Forgotten Township", "03-1-Town-HubWorld", eLevelSet.Town) },
        { eLevels.s3_2_Town_GrainSilo, new Level("The Grain Silo", "03-2-Town-GrainSilo", eLevelSet.Town) },
        { eLevels.s3_3_Town_Shop, new Level("The Mayor's Manor", "03-3-Town-Shop", eLevelSet.Town) },
        { eLevels.s3_4_Town_Traverse, new Level("The Sunken Traverse", "03-4-Town-Traverse", eLevelSet.Town) },
        { eLevels.s3_5_Town_GreatGateHouse, new Level("The Royal Bastion", "03-5-Town-GreatGateHouse", eLevelSet.Town) },
        { eLevels.s3_6_Town_Chasm_Crossing, new Level("The Howling Chasm", "03-6-Town-Chasm-Crossing", eLevelSet.Town) },
        { eLevels.s3_7_Town_GrovePath, new Level("The River Trail", "03-7-Town-GrovePath", eLevelSet.Town) },
        { eLevels.s5_1_Mine_PoltoVillage, new Level("The Garden Pass", "05-1-Mine-PoltoVillage", eLevelSet.Pyramid) },
        { eLevels.s5_2_Mine_PyramidHub, new Level("The Unveiled Prism", "05-2-Mine-PyramidHub", eLevelSet.Pyramid) },
        { eLevels.s5_3_Mine_PyramidTrapWing, new Level("The Strung Alleys", "05-3-Mine-PyramidTrapWing", eLevelSet.Pyramid) },
        { eLevels.s5_4_Mine_PyramidTsarrIntro, new Level("The Waking Antichamber", "05-4-Mine-PyramidTsarrIntro", eLevelSet.Pyramid) },
        { eLevels.s5_5_Mine_PyramidPotPuzzles, new Level("The Gauntlet Chambers", "05-5-Mine-PyramidPotPuzzles", eLevelSet.Pyramid) },
        { eLevels.s5_6_Mine_PyramidTheStacks, new Level("The Mothballed Stacks", "05-6-Mine-PyramidTheStacks", eLevelSet.Pyramid) },
        { eLevels.s5_7_Mine_PyramidExterior, new Level("The Buried Cavern", "05-7-Mine-PyramidExterior", eLevelSet.Pyramid) },
        { eLevels.s5_8_Mine_MudCavern, new Level("The Mudslide Channel", "05-8-Mine-MudCavern", eLevelSet.Pyramid) },
        { eLevels.s5_9_Mine_BossChamber, new Level("The Temple Depths", "05-9-Mine-BossChamber", eLevelSet.Pyramid) },
        { eLevels.s6_1_GreatTree_Forest, new Level("The Woodland Grove", "06-1-GreatTree-Forest", eLevelSet.Grove) },
        { eLevels.s6_2_GreatTree_Sanctuary, new Level("The Forest Sanctuary", "06-2-GreatTree-Sanctuary", eLevelSet.Grove) },
        { eLevels.s6_3_GreatTree_TreeInterior, new Level("The Towering Trunk", "06-3-GreatTree-TreeInterior", eLevelSet.Grove) },
        { eLevels.s6_4_GreatTree_MushroomHouse, new Level("The Fungi Cottage", "06-4-GreatTree-MushroomHouse", eLevelSet.Grove) },
        { eLevels.s6_5_GreatTree_TreeFloor5, new Level("The Towering Trunk", "06-5-GreatTree-TreeFloor5", eLevelSet.Grove) },
        { eLevels.s6_6_GreatTree_BossChamber, new Level("The Polluted Knot", "06-6-GreatTree-BossChamber", eLevelSet.Grove) },
        { eLevels.s6_7_GreatTree_VillaGrovePath, new Level("The Lush Trail", "06-7-GreatTree-VillaGrovePath", eLevelSet.Grove) },
        { eLevels.s6_8_GreatTree_Forest_Low, new Level("The Forest Floor", "06-8-GreatTree-Forest-Low", eLevelSet.Grove) },
        { eLevels.s6_9_GreatTree_Forest_Mid, new Level("The Forest Paths", "06-9-GreatTree-Forest-Mid", eLevelSet.Grove) },
        { eLevels.s6_10_GreatTree_Forest_High, new Level("The Hanging Village", "06-10-GreatTree-Forest-High", eLevelSet.Grove) },
        { eLevels.s6_11_GreatTree_Forest_TreeClimb, new Level("The Canopy", "06-11-GreatTree-Forest-TreeClimb", eLevelSet.Grove) },
        { eLevels.s6_12_GreatTree_WitchHouse, new Level("The Witches Hut", "06-12-GreatTree-Forest-WitchHouse", eLevelSet.Grove) },
        { eLevels.s7_1_Villa_Exterior, new Level("The Sunbaked Terrace", "07-1-Villa-Exterior", eLevelSet.Factorum) },
        { eLevels.s7_2_Villa_CentralHub, new Level("The Grand Atrium", "07-2-Villa-CentralHub", eLevelSet.Factorum) },
        { eLevels.s7_3_Villa_WaterWing, new Level("The Water Wing", "07-3-Villa-WaterWing", eLevelSet.Factorum) },
        { eLevels.s7_4_Villa_Windmill, new Level("The Weathered Windmill", "07-4-Villa-Windmill", eLevelSet.Factorum) },
        { eLevels.s7_5_Villa_LavaWing, new Level("The Lava Wing", "07-5-Villa-LavaWing", eLevelSet.Factorum) },
        { eLevels.s7_6_Villa_Furnace, new Level("The Fuming Furnace", "07-6-Villa-Furnace", eLevelSet.Factorum) },
        { eLevels.s7_7_Villa_Bedroom, new Level("The Slumber Quarters", "07-7-Villa-Bedroom", eLevelSet.Factorum) },
        { eLevels.s7_8_Villa_Kitchens, new Level("The Cast Iron Kitchens", "07-8-Villa-Kitchens", eLevelSet.Factorum) },
        { eLevels.s7_9_Villa_Sling, new Level("The Musty Cellar", "07-9-Villa-Sling", eLevelSet.Factorum) },
        { eLevels.s7_10_Villa_SunRoom, new Level("The Sun Room", "07-10-Villa-SunRoom", eLevelSet.Factorum) },
        { eLevels.s7_11_Villa_BossChamber, new Level("The Sunken Assembly", "07-11-Villa-BossChamber", eLevelSet.Factorum) },
        { eLevels.s8_1_Mountain_Gate, new Level("The Mountain Base", "08-1-Mountain-Gate", eLevelSet.Climb) },
        { eLevels.s8_2_Mountain_Waterfall, new Level("The Mountain Pass", "08-2-Mountain-Waterfall", eLevelSet.Climb) },
        { eLevels.s8_3_Mountain_TheShrine, new Level("The Mountain Clearing", "08-3-Mountain-TheShrine", eLevelSet.Climb) },
        { eLevels.s8_4_Mountain_MeretianCamp, new Level("The Mountain Camp", "08-4-Mountain-MeretianCamp", eLevelSet.Climb) },
        { eLevels.s8_5_Mountain_Cliffside, new Level("The Blusterous Edge", "08-5-Mountain-Cliffside", eLevelSet.Climb) },
        { eLevels.s8_6_Mountain_NyonaPeak, new Level("The Sacred Pinnacle", "08-6-Mountain-NyonaPeak", eLevelSet.Climb) },
        { eLevels.s9_1_BlackVoid, new Level("The Spirit Dream", "09-1-BlackVoid", eLevelSet.NONE) },
        { eLevels.s9_2_Spirit_NyonaPeak, new Level("The Spirit Peak", "09-2-Spirit-NyonaPeak", eLevelSet.NONE) },
        { eLevels.s99_1_PuzzleChamber_Statues, new Level("???", "PuzzleChamber-Statues", eLevelSet.NONE) }
    };

    /// <summary>
    /// Looks a level up by enum. For a level missing from the table, such as NOLEVEL, it logs a
    /// warning and returns a new placeholder rather than null, so callers can read its fields
    /// without a null check.
    /// </summary>
    public static Level GetLevelInfo (eLevels level) {
        if (levels.ContainsKey(level)) {
            return levels[level];
        }
        else {
            Debug.LogWarning("GetLevelInfo could not find requested level in dictionary.");
            // The placeholder's descriptive name embeds the enum name, e.g. "UNKNOWN LEVEL
            // (NOLEVEL)", but its scene name is whatever scene is currently loaded, not one tied
            // to the requested level, and its level set is the NONE default. A fresh object is
            // built on each miss.
            return new Level("UNKNOWN LEVEL (" + level + ")", WardenSceneManager.sceneName);
        }
    }

    /// <summary>
    /// Reverse lookup by linear scan over the table. Comparison is the ordinal, case-sensitive
    /// string ==, so "02-1-sewer-caves" would not match "02-1-Sewer-Caves" and gives NOLEVEL with a
    /// warning.
    /// </summary>
    public static eLevels FindLevelEnumFromSceneName(string sceneName) {
        foreach (KeyValuePair<eLevels, Level> entry in levels) {
            if (entry.Value.sceneName == sceneName) {
                return entry.Key;
            }
        }
        
        Debug.LogWarning("This level is not in the level dictionary. You can ignore this if you're in a test level.");
        return eLevels.NOLEVEL;
    }

    /// <summary>
    /// Same scan as FindLevelEnumFromSceneName but returns the shared Level object from the table;
    /// unlike GetLevelInfo it returns null on a miss, so callers must check for null. Changing a
    /// field of the returned object changes the table entry for every later lookup.
    /// </summary>
    public static Level FindLevelClassFromSceneName(string sceneName) {
        foreach (Level thisLevel in levels.Values) {
            if (thisLevel.sceneName == sceneName) {
                return thisLevel;
            }
        }
        
        Debug.LogWarning("This level is not in the level dictionary. You can ignore this if you're in a test or menu level.");
        return null;
    }
}

/// <summary>
/// Plain record of one level's display name, scene name and set; the scene name is the key the
/// reverse lookups match on.
/// </summary>
public class Level {
    public string descriptiveName;
    public string sceneName;
    public eLevelSet levelSet;

    /// <summary>
    /// The set defaults to NONE when omitted, as in GetLevelInfo's placeholder.
    /// </summary>
    public Level (string descName, string scene, eLevelSet set = eLevelSet.NONE) {
        descriptiveName = descName;
        sceneName = scene;
        levelSet = set;
    }
}
