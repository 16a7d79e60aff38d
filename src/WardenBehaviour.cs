using System.Collections;
using UnityEngine;
using SolriVia;

/// <summary>
/// SuperBehaviour with the game's services: the HUD, the player's input, this object's sounds, and hits sent to
/// whatever they land on.
/// </summary>
public class WardenBehaviour : SuperBehaviour
{
	#region Fields
	SoapboxManager cachedSound;
	Renderer cachedRen;
	Renderer[] cachedRens;
	BoxCollider cachedBoxCol;
	SphereCollider cachedSphereCol;
	#endregion

	#region Services
	/// <summary>The game's HUD.</summary>
	public static UGUIManager uGUI
	{
		get { return UGUIManager.instance; }
	}

	/// <summary>The player's input.</summary>
	public static Rewired.Player rewired
	{
		get { return Rewired.ReInput.players.GetPlayer(0); }
	}

	/// <summary>This object's sound cues, unless an entity has set others (WEntity.ManuallySetSoapboxManager).</summary>
	protected SoapboxManager sound
	{
		get { return cachedSound ? cachedSound : (cachedSound = GetComponent<SoapboxManager>()); }
		set { cachedSound = value; }
	}
	#endregion

	#region Transform shorthands
	public Quaternion rot
	{
		get { return transform.rotation; }
		set { transform.rotation = value; }
	}

	public Vector3 up
	{
		get { return transform.up; }
	}

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}
	#endregion

	#region Components
	/// <summary>This object's renderer, or its first child's.</summary>
	protected Renderer ren
	{
		get { return cachedRen ? cachedRen : (cachedRen = GetComponentInChildren<Renderer>()); }
	}

	/// <summary>The renderers of this object and its children.</summary>
	protected Renderer[] rens
	{
		get { return cachedRens ?? (cachedRens = GetComponentsInChildren<Renderer>()); }
	}

	protected BoxCollider boxCol
	{
		get { return cachedBoxCol ? cachedBoxCol : (cachedBoxCol = GetComponent<BoxCollider>()); }
	}

	protected SphereCollider sphereCol
	{
		get { return cachedSphereCol ? cachedSphereCol : (cachedSphereCol = GetComponent<SphereCollider>()); }
	}
	#endregion

	#region Sending to others
	/// <summary>
	/// Hurts what the target holds that can be hurt; returns whether it took damage.
	/// </summary>
	protected bool SendHurt(Transform target, int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		IHurtable hurtable = target.GetComponent<IHurtable>();
		return hurtable != null && hurtable.Hurt(damage, type, dir, fromPlayer);
	}

	/// <summary>Knocks the target back along the direction, if it can be (an enemy's Knockback).</summary>
	protected void SendKnockback(Transform target, Vector3 dir)
	{
		target.gameObject.SendMessage("Knockback", dir, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Pauses the target's animation for a moment, as a hit lands.</summary>
	protected void SendAnimPause(Transform target, float time)
	{
		IAnimPausable pausable = target.GetComponent<IAnimPausable>();
		if (pausable != null)
			pausable.PauseAnim(time);
	}
	#endregion

	/// <summary>
	/// After the time, switches this object's sound cues off (callers that check sound.enabled then stay quiet).
	/// </summary>
	protected IEnumerator CullSoapbox(float time)
	{
		yield return new WaitForSeconds(time);
		if (sound)
			sound.enabled = false;
	}
}
