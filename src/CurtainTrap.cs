/*
 * Drives the screen curtain according to the chosen action: open or close it at once, or fade it
 * over duration seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[AddComponentMenu ("Warden/Trap/Curtain Trap")]
public class CurtainTrap : Trap
{
	public Action action;

    [FormerlySerializedAs("fadeSpeed")]
    public float duration;

    [Tooltip ("Only supported on closeOverTime, let Morwen know if you need support on other modes")]
    public Color fadeToCol = Color.black;

    public override void Activate ()
	{
        // Action.nothing matches no case, so only base.Activate runs.
        switch (action)
        {
            case Action.openInstant:
                Curtain.OpenInstantly();
                break;

            case Action.closeInstant:
                Curtain.CloseInstantly();
                break;

            case Action.openOverTime:
                Curtain.OpenOverTime(duration);
                break;

            case Action.closeOverTime:
                // fadeToCol is used only here; the other actions ignore it.
                Curtain.CloseOverTime(duration, fadeToCol);
                break;
        }

        base.Activate();
	}


	public enum Action
	{
		nothing,
		openInstant,
		closeInstant,
		openOverTime,
		closeOverTime
	}
}
