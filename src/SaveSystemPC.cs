/*
 * Writes the GameSave to one binary file per playthrough under the game's data folder and reads
 * back every file of the current save version. Files are named from saveVersion and uid, so each
 * write of the same playthrough replaces its own file, and ReadAllSaves skips other versions by
 * that prefix. A nested SerializationBinder limits which types deserialization may create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

// Uses BinaryFormatter to serialize save data
// On PC does not associate data with specific machine or user account, so the save data is transferrable. But still don't cheat, please.
public class SaveSystemPC : SaveSystem {
    public override void WriteSave () {
        if (state.lastCampfireScene == string.Empty) { return; }
        base.WriteSave ();

        var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
        Directory.CreateDirectory(Application.dataPath + "/Saves/");
        // E.g. saveVersion 1 and uid 42 give "Saves/1-42.sav"; File.Create truncates an existing
        // file of that name.
        FileStream file = File.Create (Application.dataPath + "/Saves/" + state.saveVersion + "-" + state.uid + ".sav");
        binFormatter.Serialize (file, state);
        file.Close ();
    }

    public override List<GameSave> ReadAllSaves() {
        Directory.CreateDirectory(Application.dataPath + "/Saves/");
        DirectoryInfo saveDir = new DirectoryInfo(Application.dataPath + "/Saves/");
        FileInfo[] fileInfos = saveDir.GetFiles ();
        List<GameSave> availableSaves = new List<GameSave> ();

        var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
        binFormatter.Binder = new SaveFileBinder ();

        foreach (FileInfo info in fileInfos) {
            if (info.Extension == ".sav" && info.Name.StartsWith (saveSystemVersion + "-")) {
                FileStream sf = File.Open (Application.dataPath + "/Saves/" + info.Name, FileMode.Open);
                // Any file whose deserialization throws, including one holding a type refused by
                // SaveFileBinder, is logged and left out of the list rather than ending the scan.
                try {
                    availableSaves.Add ((GameSave)binFormatter.Deserialize (sf));
                } catch {
                    Debug.LogError ("Failed to read save file in outdated format (" + info.Name + "). Please delete old save files.");
                }
                sf.Close ();
            }
        }

        return availableSaves;
    }

    public override bool SaveFilesExist () {
        // Deserializes every save file just to count them.
        return ReadAllSaves ().Count > 0;
    }

    public override void LoadSingleSave () {
    }

    // Only lets the game's own types, primitives and plain generic collections be read from a save file.
    sealed class SaveFileBinder : SerializationBinder {
        public override Type BindToType (string assemblyName, string typeName) {
            Type type = Type.GetType (typeName + ", " + assemblyName);
            if (type == null || !IsAllowed (type))
                throw new SerializationException ("Type not allowed in save file: " + typeName);
            return type;
        }

        /// <summary>
        /// Arrays and generic types are checked by their element and type arguments, then the type
        /// itself. E.g. Dictionary&lt;WardenForms, List&lt;WeaponMemento&gt;&gt; passes if
        /// WardenForms and WeaponMemento come from the game assemblies or are enums, and
        /// Dictionary`2 and List`1 pass as mscorlib generic collections.
        /// </summary>
        static bool IsAllowed (Type type) {
            if (type.IsArray) return IsAllowed (type.GetElementType ());
            if (type.IsGenericType) {
                foreach (Type arg in type.GetGenericArguments ())
                    if (!IsAllowed (arg)) return false;
                type = type.GetGenericTypeDefinition ();
            }
            string assembly = type.Assembly.GetName ().Name;
            if (assembly == "Assembly-CSharp" || assembly == "Assembly-CSharp-firstpass") return true;
            if (type.IsPrimitive || type.IsEnum || type == typeof (string) || type == typeof (DateTime) || type == typeof (decimal)) return true;
            if (assembly != "mscorlib" || type.Namespace != "System.Collections.Generic") return false;
            // Nested helpers such as a dictionary's entry type are judged by their enclosing
            // type's name; the EqualityComparer suffix admits the comparer classes a dictionary is
            // stored with.
            string name = type.IsNested ? type.DeclaringType.Name : type.Name;
            return name == "List`1" || name == "Dictionary`2" || name == "KeyValuePair`2" || name.EndsWith ("EqualityComparer`1");
        }
    }
}
