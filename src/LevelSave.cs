/*
 * Keeps per-scene state (conversation values and movable-object mementos) in a static instance:
 * LoadLevel fetches the current scene's entry from SaveSystem.state.levelSaves or starts a new
 * one, and SaveLevel stores it back under its levelName.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class LevelSave {
    public static LevelSave instance;

    public string levelName;
    public Dictionary<string,int> convoDictionary = new Dictionary<string, int>();
    public Dictionary<int, PropMemento> movableObjects = new Dictionary<int, PropMemento>();


    public LevelSave () {
        levelName = WardenSceneManager.sceneName;
    }

    public static void LoadLevel() {
        if (!SaveSystem.state.levelSaves.TryGetValue (WardenSceneManager.sceneName, out instance))
            instance = new LevelSave();
    }

    public static void SaveLevel() {
        if (SaveSystem.state != null)
            SaveSystem.state.levelSaves [instance.levelName] = instance;
    }
}
