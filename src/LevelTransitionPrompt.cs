/*
 * Shows a level's name in transition mode while the player is inside the trigger and releases it
 * on exit.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LevelTransitionPrompt : WardenBehaviour
{
    [FormerlySerializedAs("Levels")]
    public eLevels myLevel;
    [Tooltip("If you want this prompt to display text different to the standard level name.")]
    public string overrideName;

    void OnTriggerEnter(Collider other)
    {
        //Generic player check
        if (other.tag == "Player")
        {
            // An empty overrideName falls back to the level's descriptiveName. Exit computes the
            // same string, so it releases exactly what enter set.
            DialogueDisplay.SetTransitionMode(overrideName != string.Empty ? overrideName : LevelManager.GetLevelInfo(myLevel).descriptiveName);
        }
    }

    void OnTriggerExit(Collider other)
    {
        //Generic player check
        if (other.tag == "Player")
        {
            DialogueDisplay.RelinquishDialogue(overrideName != string.Empty ? overrideName : LevelManager.GetLevelInfo(myLevel).descriptiveName);
        }
    }
}
