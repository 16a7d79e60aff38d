using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something the Medeira form channels into while Ability is held (Channel, each frame). Enabled ones are listed
/// for the player's targeting.
/// </summary>
public abstract class FlourishTarget : WEntity
{
	public static List<WEntity> flourishTargets = new List<WEntity>();

	[Tooltip("The animators the channelling drives; empty for this object's children's")]
	public Animator[] anims;

	protected void OnEnable()
	{
		flourishTargets.Add(this);
	}

	protected void OnDisable()
	{
		flourishTargets.Remove(this);
	}

	protected void Start()
	{
		if (anims.Length == 0)
			anims = GetComponentsInChildren<Animator>();
	}

	/// <summary>Called each frame the player channels into this target.</summary>
	public virtual void Channel()
	{
	}
}
