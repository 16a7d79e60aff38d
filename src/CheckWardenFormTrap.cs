/*
 * Gates another trap on the player's current form. It activates the target only when that form
 * matches triggeringForm, either at scene start or whenever this trap fires.
 */
using UnityEngine;

public class CheckWardenFormTrap : Trap {

    public Trap trap;

    [Tooltip("If the player is this form when triggered, this trap will activate.")]
    public WardenForms triggeringForm;

    public bool checkOnSceneLoad;
    public bool debugThis;

    void Start()
    {
        // If there is no Player instance, nothing happens here or in Activate.
        if (checkOnSceneLoad && Player.instance && Player.instance.wardenForm == triggeringForm)
        {
            Trigger();
        }
    }

    public override void Activate()
    {
        base.Activate();
        if (Player.instance && Player.instance.wardenForm == triggeringForm)
        {
            Trigger();
        }
    }

    void Trigger()
    {
        // With debugThis raised, the matching form is logged before the target fires.
        if(debugThis) Debug.Log(Player.instance.wardenForm.ToString());
        trap.Activate();
    }
}
