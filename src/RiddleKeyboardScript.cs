/*
 * Collects characters from riddle keys, shows them on a TextMeshPro display and checks the growing
 * string against each Solution's answer. A match activates that solution's traps and plays the
 * success fade; reaching the longest answer's length without a match plays the failure fade. While
 * either fade runs, checking blocks new input, and the display is cleared at its end.
 */
using System.Collections;
using System;
using TMPro;
using UnityEngine;
using SolriVia;

public class RiddleKeyboardScript : WardenBehaviour {
    [Serializable]
    public class Solution {
        public string answer;
        public Trap[] traps;
    }

    public TextMeshPro inputDisplay;

    public Solution[] solutions;
    /// <summary>
    /// Length of the longest answer, set in Start; input of this length that matched nothing is
    /// judged wrong.
    /// </summary>
    private int longestSolutionLength;

    private string input;
    private bool checking;

	void Start () {
        if (inputDisplay == null) {
            Debug.LogError ("Input Display of RiddleKeyboardScript has not been set.");
            enabled = false;
        }
        else
            inputDisplay.text = input = string.Empty;

        foreach (Solution s in solutions) {
            if (s.answer.Length > longestSolutionLength) {
                longestSolutionLength = s.answer.Length;
            }
        }
	}

    public void AddChar (string newChar) {
        if (checking) return; // if we're currently in the middle of checking the string, we ignore everything until that's done.
        
        sound.Play ("Input");

        input += newChar;
        inputDisplay.text = input;

        // Check if the current string matches any of our solutions.
        foreach (Solution s in solutions) {
            if (input == s.answer) {
                Unlock (s);
            } 
        }

        // StartCoroutine runs Answer up to its first yield at once, so a match just above has
        // already set checking and this does not also start a failure. E.g. answers "SUN" and
        // "MOON": "MOON" unlocks, "MOOX" fails at 4 characters.
        if (!checking && input.Length >= longestSolutionLength) {
            StartCoroutine (Answer (false));
        }
    }

    private void Unlock (Solution s) {
        foreach (Trap t in s.traps) {
            t.Activate ();
        }

        // Only the first solution counts toward the riddle stats.
        if (s == solutions[0]) {
            CheevoManager.IncrementStat( eStats.Riddle_All ); 
            UpdatePrimaryRiddlesSolved ();
        }
            
        StartCoroutine (Answer (true));
    }

    IEnumerator Answer (bool correct) {

        checking = true;
        if (correct)
            sound.Play("Correct");
        else
            sound.Play("Incorrect");

        float t = 0;
        while (t < 1f) {
            inputDisplay.color = Color.Lerp(Color.white,correct ? Color.green : Color.red,t);
            // Doubling the step makes each fade take half a second; the whole sequence lasts about
            // 2 s.
            t += Time.deltaTime * 2;
            yield return null;
        }

        yield return new WaitForSeconds (1f);

        t = 0;
        while (t < 1f) {
            inputDisplay.alpha = Mathf.Lerp(1f,0,t);
            t += Time.deltaTime * 2;
            yield return null;
        }

        inputDisplay.text = input = string.Empty;
        inputDisplay.color = Color.white;
        
        checking = false;
    }

    void UpdatePrimaryRiddlesSolved () {

        int statValue = 0;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_TownNyona)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_TownBinary)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_WaterWing)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_LavaWing)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_Chasm)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_Climb)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_Pyramid)) ++statValue;
        if (GetProgressFlag.CheckFlag (eProgressFlags.Riddle_Grove)) ++statValue;
        // Sets the stat to the count of the eight solved-riddle flags (0 to 8) instead of adding
        // to it, so repeating a riddle does not inflate it.
        CheevoManager.SetStat(eStats.Riddle_Primary, statValue);
    }
}
