/*
 * Adds a shared two-boss setup to the base boss. Start records each instance in a static slot by
 * its concrete type and resets the static pick. InterruptFinalBosses stops both bosses and
 * restarts the vulnerable coroutine only on the picked one. AdvanceStage fires a general trap and
 * then a stage-specific trap on each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public abstract class BaseFinalBossScript : BaseBossScript
{
    [Tooltip("This trap will activate at each stage advancement of the active boss, including when they initiate into stage 1.")]
    [Header("= Final Boss Properties")]
    public Trap trapOnStageAdvance;
    [Tooltip("This trap will activate when the first stage resets, including when they initiate into stage 1. It should handle the spawning of crystals")]
    public Trap stageOneActivate;
    [Tooltip("This trap will activate when the second stage resets, including when they initiate into stage 2. It should handle the spawning of crystals")]
    public Trap stageTwoActivate;
    [Tooltip("This trap will activate when the third stage resets, including when they initiate into stage 3. It should handle the spawning of crystals")]
    public Trap stageThreeActivate;
    [Tooltip("This trap will activate when the boss is made vulnerable, it shold be used to express quick convos")]
    public Trap nowVulnerableTrap;

    /// <summary>
    /// Shared by both bosses; Interrupt reads it to decide which boss goes into DoVulnerable.
    /// </summary>
    public static FinalBossPick pick = FinalBossPick.none;
    protected static FinalEmperorBossScript emperor;
    protected static FinalNyonaBossScript nyona;

    protected override void Start()
    {
        base.Start();
        pick = FinalBossPick.none;
        if (this is FinalEmperorBossScript)
        {
            emperor = this as FinalEmperorBossScript;
        }
        else if (this is FinalNyonaBossScript)
        {
            nyona = this as FinalNyonaBossScript;
        }
    }

    protected abstract IEnumerator DoVulnerable();

    public static void InterruptFinalBosses()
    {
        emperor.Interrupt();
        nyona.Interrupt();
    }

    /// <summary>
    /// StopAllCoroutines runs first, so with pick none both bosses simply halt. With a pick set,
    /// only the matching instance starts DoVulnerable again.
    /// </summary>
    protected virtual void Interrupt()
    {
        StopAllCoroutines();
        if (pick == FinalBossPick.emperor)
        {
            if (this == emperor)
            {
                StartCoroutine(DoVulnerable());
            }
        }
        else if (pick == FinalBossPick.nyona &&
            this == nyona)
        {
            StartCoroutine(DoVulnerable());
        }
    }

    /// <summary>
    /// trapOnStageAdvance fires before the base call, while stage still holds the old value. The
    /// branches below use the new value, so stage 0 becomes 1 and fires stageOneActivate. Any stage
    /// past 3 only logs.
    /// </summary>
    protected override void AdvanceStage()
    {
        if (trapOnStageAdvance)
            trapOnStageAdvance.Activate();
        base.AdvanceStage();
        if (stage == 1)
        {
            stageOneActivate.Activate();
            if(debugThis)
            Debug.Log("Stage 1 ONE 1 firing");
        }
        else if (stage == 2)
        {
            stageTwoActivate.Activate();
            if (debugThis)
                Debug.Log("Stage 2 TWO 2 firing");
        }
        else if (stage == 3)
        {
            stageThreeActivate.Activate();
            if (debugThis)
                Debug.Log("Stage 3 Three 3 firing");
        }
        else
            Debug.Log("Boss is beyond stages.");
    }

    public enum FinalBossPick
    {
        none,
        emperor,
        nyona
    }
}
