/*
 * Gives a collectable an id hashed from its position and scene. Collect saves the id, and on a
 * later Start a saved id destroys the object unless doNotUidTrack is set.
 */
using UnityEngine;

public class UIDCollectable : Collectable
{
	[Tooltip("If flagged this object won't stay persistantly destroyed")]
	public bool doNotUidTrack = false;

	int uid;

	// For overriding in secrets
	protected virtual void Start()
	{
		uid = Animator.StringToHash(transform.position.ToString() + WardenSceneManager.sceneName);

		if (SaveSystem.state.collectables.Contains(uid) && !doNotUidTrack)
		{
			UIDCleanup();
		}
	}

	protected virtual void UIDCleanup()
	{
		Destroy(gameObject);
	}

	public override void Collect()
	{
		if (!SaveSystem.state.collectables.Contains(uid))
		{
			SaveSystem.state.collectables.Add(uid);
		}
	}
}
