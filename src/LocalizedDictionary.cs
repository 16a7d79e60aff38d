/*
 * Maps each serialized text asset's English text to the asset in a static dictionary, filled once
 * by the first instance to wake; Localize looks a string up there and loads that asset's text, or
 * logs a warning and returns the input unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizedDictionary : MonoBehaviour
{
    [SerializeField]
    internal TextAsset[] dictionaryStrings;

    private static bool assembled = false;
    private static Dictionary<string, TextAsset> localStrings = new Dictionary<string, TextAsset>();

    public static string Localize(string name)
    {
        if(localStrings.ContainsKey(name))
        {
            return LoadLocalizedString.Load(localStrings[name]);
        }
        else
        {
            Debug.LogWarning("Tried to dynamically localize string " + name + " but it doesn't exist in the dictionary.");
            return name;
        }
    }

    void Awake()
    {
        if (!assembled)
        {
            foreach (TextAsset asset in dictionaryStrings)
            {
                localStrings.Add(LoadLocalizedString.Load(asset, Language.EN), asset);
            }
            assembled = true;
        }

    }//end of Awake()

}//end of LocalizedDictionary
