/*
 * When activated, plays a named Twine effect between the positions of startPos and endPos at that
 * moment. Both transforms must be assigned.
 */
using UnityEngine;

public class TwineEmitTrap : Trap {
	[Tooltip("Name of the Sparkler/Global Emitter agent to be emitted")]
	public string agentName;

	[Tooltip("The start and the end of the twine positions.")]
	public Transform startPos;

	[Tooltip("The start and the end of the twine positions.")]
	public Transform endPos;

	public override void Activate() {
		base.Activate();

		SolriVia.TwineRenderer.Play(agentName, startPos.position, endPos.position);
	}
}
