/*
 * Runs a colour-sequence memory puzzle. Activate starts the Playing coroutine, which builds a
 * pattern from allElements, plays it back through the animator and particle emitter, then waits
 * while MemoryGameTrap presses reach SubmitElement through the static instance. Each cleared round
 * adds one element and fires trapOnWinRound; the next round only starts after another Activate
 * sets proceed. A wrong press ends the game through LoseGame, and reaching maxSequenceLength fires
 * trapOnWinGame.
 */
using UnityEngine;
using UnityEngine.Serialization;
using SolriVia;
using System.Collections;
using System.Collections.Generic;

public class MemoryGameManager : Trap {
    /// <summary>
    /// Set on enable and cleared on disable; only the most recently enabled manager accepts
    /// Activate, and elements submit to it.
    /// </summary>
    public static MemoryGameManager instance;

    [Range (1,5), Tooltip ("The number of colours that will be in the initial sequence. Increases by 1 each round.")]
    public int initialSequenceLength = 4;
    [Range (3,10), Tooltip ("When this sequence length is reached the game is won!")]
    public int maxSequenceLength = 5;
    public MemoryGameTrap[] allElements;

    [Header ("Output (Telling sequence to player)")]
    public Animator triggerOnOutput;
    [Tooltip ("The particle emitter that displays the sequence colour")]
    public Shuriken psOnOutput;
    
    [Header ("On Win Condition"), Tooltip ("This trap will be activated with every round of the game that is won. It's probably best that this advances an Event Stepper."), FormerlySerializedAs ("trapOnWin")]
    public Trap trapOnWinRound;
    public Trap trapOnWinGame;
    
    [Header ("On Lose Condition"), Tooltip ("I'm imagining this will force a convo with Belchy saying 'No no that's all wrong!', then you have to manually talk to him to start the puzzle again. This should also deactivate the event stepper to reset it.")]
    public Trap trapOnLose;

    public bool debugThis;

    /// <summary>
    /// Refilled with a shuffled copy of allElements whenever empty, so each element appears once
    /// per pass before any repeats; it is not cleared between games, so a new game continues the
    /// leftover bag.
    /// </summary>
    private List<MemoryGameTrap> shuffleBag = new List<MemoryGameTrap> ();
    private List<MemoryGameTrap> pattern = new List<MemoryGameTrap> ();

    /// <summary>
    /// Shared by the playback and input phases: OutputElement advances it while showing, then it is
    /// reset to 0 and each correct SubmitElement advances it.
    /// </summary>
    private int patternIndex;
    private bool playing;
    private bool showing;
    private bool proceed;

    void OnEnable () {
        instance = this;
    }

    void OnDisable () {
        instance = null;
    }

    void Start () {
        if (!Application.isEditor)
            debugThis = false;
    }

    IEnumerator Playing () {
        GeneratePattern ();
        // proceed starts true so the first round runs straight away; later rounds wait for
        // Activate.
        proceed = playing = true;
        while (playing) {

            if (debugThis) Debug.Log (name + " - waiting for proceed", this);

            while (!proceed)
                yield return null;

            proceed = false;
            yield return new WaitForSeconds (1f);

            if (debugThis) Debug.Log (name + " - outputting sequence to player", this);

            showing = true;
            patternIndex = 0;
            while (patternIndex < pattern.Count)
                yield return StartCoroutine (OutputElement ());
            showing = false;

            if (debugThis) Debug.Log (name + " - awaiting player input", this);

            patternIndex = 0;
            while (patternIndex < pattern.Count)
                yield return null;

            if (debugThis) Debug.Log (name + " - round won", this);

            // Example: initialSequenceLength 4 and maxSequenceLength 5 gives a 4-element first
            // round, then one 5-element round whose win ends the game.
            if (pattern.Count >= maxSequenceLength) {

                if (debugThis) Debug.Log (name + " - game won", this);

                playing = false;
                if (trapOnWinGame) trapOnWinGame.Activate ();
                yield break;
            }

            if (debugThis) Debug.Log (name + " - progressing to next round", this);

            AddElementToPattern ();
            if (trapOnWinRound) trapOnWinRound.Activate();
        }
    }

    private void GeneratePattern () {
        pattern.Clear ();
        for (int i = 0; i < initialSequenceLength; i++) {
            AddElementToPattern ();
        }
    }

    private void AddElementToPattern () {
        if (shuffleBag.Count <= 0) {
            shuffleBag.AddRange (allElements);
            shuffleBag.Shuffle ();
        }
        pattern.Add (shuffleBag[0]);
        shuffleBag.RemoveAt (0);
    }

    IEnumerator OutputElement () {
        if (triggerOnOutput)
            triggerOnOutput.SetTrigger ("Belch");

        // Each element takes 1.5 s: the trigger, 0.5 s, the emission, then 1 s before the index
        // moves on.
        yield return new WaitForSeconds (0.5f);

        if (psOnOutput) {
            psOnOutput.ps.startColor = pattern[patternIndex].myColour;
            psOnOutput.ps.Emit(Random.Range(10,20));
        }

        yield return new WaitForSeconds (1f);

        patternIndex ++;
    }

    public void SubmitElement (MemoryGameTrap element) {
        // Presses outside a game, or while the sequence is being shown, are ignored.
        if (!playing || showing) return;
        if (element == pattern[patternIndex]) {
            
            if (debugThis) Debug.Log (name + " - correct submission", this);

            WardenBehaviour.uGUI.guiSounds.Play ("YesChime");
            patternIndex ++;
        }
        else {

            if (debugThis) Debug.Log (name + " - incorrect submission", this);

            WardenBehaviour.uGUI.guiSounds.Play ("NoChime");
            LoseGame ();
        }
    }

    void LoseGame () {
        playing = false;
        // Stops Playing as well, so no win trap fires after a loss; the next Activate starts a new
        // pattern.
        StopAllCoroutines ();
        if (trapOnLose)
            trapOnLose.Activate();
        patternIndex = 0;
    }

    public override void Activate () {
        if (instance == this) {
            if (playing) {
                proceed = true;
            }
            else {
                StopAllCoroutines ();
                StartCoroutine (Playing ());
            }
        }
    }
}
