/*
 * Base for platform save back ends, holding the shared GameSave in the static state. The instance
 * getter creates the platform's subclass on first use; platforms other than desktop and Xbox get
 * null, and since nothing is stored the check runs again on each access. Subclasses override
 * WriteSave, call this base version to stamp the date, time and version, then write the data their
 * own way.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SaveSystem {
    internal const int saveSystemVersion = 1;

    public static SaveSystem _instance;
    public static SaveSystem instance {
        get {
            if (_instance != null) {
                return _instance;
            }
            else {
                return CreateInstance ();
            }
        }
    }
    public static GameSave state;

    static SaveSystem CreateInstance () {
        switch (Application.platform) {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.LinuxPlayer:
                _instance = new SaveSystemPC ();
                break;
            case RuntimePlatform.XboxOne:
                _instance = new SaveSystemXbox ();
                break;
            default:
                Debug.Log ("Platform (" + Application.platform + ") does not yet have save functionality implemented, saves are disabled until platform-specific implementation is completed.");
                return null;
        }
        return _instance;
    }

    public static void CollectLoreLog(TextAsset file) {
        state.loreLogs.Add (new LoreLog(file));
    }

    public virtual void WriteSave () {
        // No campfire recorded yet means nothing to save, so the activity display does not appear.
        if (state.lastCampfireScene == string.Empty) { 
            return; 
        }
        SaveActivityDisplay.Show ();

        state.saveDate = System.DateTime.Now.ToString("ddd, dd MMM yyy");
        state.saveTime = System.DateTime.Now.ToShortTimeString();
        state.version = Resources.Load<TextAsset> ("version").text;
    }

    public static void LoadSave(GameSave save) {
        state = save;
    }

    public abstract List<GameSave> ReadAllSaves();
    public abstract void LoadSingleSave ();
    public abstract bool SaveFilesExist();
}
