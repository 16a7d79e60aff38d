/*
 * Builds a rich-text objectives list from the saved game state and shows it in a TextMeshPro
 * label. Refresh walks SaveSystem.state.objectives twice, keeping global objectives first and then
 * those whose level set matches the level found for the current scene name. It reaches the label
 * through the static instance set in Start, so a call made before that logs an error instead.
 */
using UnityEngine;
using SolriVia;
using TMPro;
using System;

public class ObjectivesManager : MonoBehaviour
{
    static ObjectivesManager instance;

    TextMeshProUGUI text;
    
	void Start()
    {
        instance = this;
        text = GetComponentInChildren<TextMeshProUGUI>();
    }
    
	public static void Refresh()
    {
        string output = "Global Objectives:";

        //display global things
        foreach(ObjectiveTrap.eObjectives v in SaveSystem.state.objectives)
        {
            Objective objective = ObjectiveTrap.GetObjective(v);
            if (objective.levelSet == eLevelSet.GLOBAL)
            {
                output += "\n- ";
                // Completed objectives are wrapped in strike tags; a finished "Find the key", for
                // example, adds "\n- <s>Find the key</s>".
                if (SaveSystem.state.completedObjectives.Contains(v)) output += "<s>";
                output += objective.text;
                if (SaveSystem.state.completedObjectives.Contains(v)) output += "</s>";
            }
        }

        output += "\n\nLevel Objectives:";

        //Get current level
        Level l = LevelManager.FindLevelClassFromSceneName(WardenSceneManager.sceneName);

        // When the scene maps to no level, the list ends at the Level Objectives header.
        if (l != null)
        {
            //display objectives for that level
            foreach (ObjectiveTrap.eObjectives v in SaveSystem.state.objectives)
            {
                Objective objective = ObjectiveTrap.GetObjective(v);
                if (objective.levelSet == l.levelSet)
                {
                    output += "\n- ";
                    if (SaveSystem.state.completedObjectives.Contains(v)) output += "<s>";
                    output += objective.text;
                    if (SaveSystem.state.completedObjectives.Contains(v)) output += "</s>";
                }
            }
        }

        if (instance && instance.text) instance.text.text = output;
        else Debug.LogError("The ObjectivesManager script or it's TextMeshPro UGUI child cannot be found.");
	}

}
