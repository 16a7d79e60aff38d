using System.Collections.Generic;

/// <summary>
/// Something any form can lock on to. Enabled ones are listed for the player's targeting.
/// </summary>
public class GenericTargetable : WEntity
{
	public static List<WEntity> genericTargets = new List<WEntity>();

	void OnEnable()
	{
		genericTargets.Add(this);
	}

	void OnDisable()
	{
		genericTargets.Remove(this);
	}
}
