/*
 * Serializes the shared GameSave to compressed JSON with FullSerializer and turns it into ASCII
 * bytes when saving; Deserialize parses such JSON back into a GameSave. OnSuspend saves through
 * the shared instance and pauses the camera rig.
 */
using System.Text;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

public class SaveSystemXbox : SaveSystem {
    private static readonly fsSerializer serializer = new fsSerializer ();

    private static int activeSaveSlot = 0;
    private static string saveName = "WardenSaveFile";

    void Init () {
    }

    void OnSuspend () {
        instance.WriteSave ();
        CamRig.gamePaused = true;
    }

    public override void WriteSave () {

        if (state.lastCampfireScene == string.Empty){
            return; 
        }

        base.WriteSave ();
        
        string saveData = Serialize ();
        byte[] data = Encoding.ASCII.GetBytes (saveData);
    }

    private static string Serialize () {
        Debug.Log ("Serialize");

        fsData data;
        serializer.TrySerialize(typeof(GameSave), state, out data);

        return fsJsonPrinter.CompressedJson(data);
    }

    public override List<GameSave> ReadAllSaves() {
        Debug.Log ("ReadAllSaves");
        return null;
    }

    public override void LoadSingleSave () {
        Debug.Log ("LoadSingleSave");
    }

    private static GameSave Deserialize (string stringData) {
        fsData data = fsJsonParser.Parse(stringData);
        GameSave gameSave = null;
        // gameSave starts null so the serializer builds a new GameSave from the parsed data.
        serializer.TryDeserialize (data, ref gameSave);

        return gameSave;
    }

    public override bool SaveFilesExist() {
        return true;
    }
}
