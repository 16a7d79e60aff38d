/*
 * Sets the inherited material's emission colour when the trap fires.
 */
using UnityEngine;

public class ChangeEmissionColour : Trap {

    public Color activatedColour;

	public override void Activate () {
        // The colour is applied before base.Activate runs.
        mat.SetColor("_EmissionColor", activatedColour);
        base.Activate();
	}

    public override void Deactivate()
    {
        base.Deactivate();
    }
}
