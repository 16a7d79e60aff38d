using UnityEngine;
using SolriVia;

/// <summary>Enables and disables Convos according to a token system, to prevent spamming of player location/NPC proximity.</summary>
public class ConvoTokenHandler : Trap {

	/// <summary>
	/// Filled lazily on the first claim; Activate looks the convos up itself if no convo has claimed yet.
	/// </summary>
	Convo[] convos;

	void Awake ()
	{
	}

	void Start ()
	{
		// Starts deactivated so the handler stays idle until something activates it.
		Deactivate();
	}

	public override void Activate ()
	{
		base.Activate();
		foreach (Convo convo in convos ?? GetComponentsInChildren<Convo>(true))
		{
			convo.gameObject.SetActive(false);
		}
	}

	public void TokenClaimed (Convo claimant)
	{
		// The true argument includes inactive children, since claims deactivate siblings.
		if (convos == null)
		{
			convos = GetComponentsInChildren<Convo>(true);
		}
		foreach (Convo convo in convos)
		{
			if (convo != claimant) convo.gameObject.SetActive(false);
		}
	}
}
