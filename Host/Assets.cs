using UnityEngine;
using UnityEngine.Audio;
using SolriVia;

/// <summary>
/// The assets the scenes refer to, blank: the global audio mixer, the three wardens' prefabs and the weapons'.
/// Made once, outside every scene.
/// </summary>
public static class Assets
{
	public static readonly AudioMixer mixer = Engine.CreateAsset<AudioMixer>("GlobalMixer");

	static Player[] wardens;
	static NewWeapon[] weapons;

	/// <summary>The player's prefab for each form, in WardenForms order.</summary>
	public static Player[] Wardens
	{
		get
		{
			if (wardens == null)
			{
				wardens = Engine.BuildAsset(() => new[] { Warden(WardenForms.Tavian), Warden(WardenForms.Medeira), Warden(WardenForms.Bitt) });
				foreach (Player warden in wardens)
					warden.wardenPrefabs = wardens;
			}
			return wardens;
		}
	}

	/// <summary>The weapons' prefabs, named by their number and kind.</summary>
	public static NewWeapon[] Weapons
	{
		get
		{
			return weapons ?? (weapons = Engine.BuildAsset(() => new[] { Weapon("W1-Sword", NewWeapon.Styles.Sword), Weapon("W2-Axe", NewWeapon.Styles.Axe), Weapon("W3-Hammer", NewWeapon.Styles.Hammer) }));
		}
	}

	/// <summary>
	/// A warden: the Player on the player layer with its head, its sound cues, the locators it holds things at,
	/// its hair and face.
	/// </summary>
	static Player Warden(WardenForms form)
	{
		GameObject root = Make.Object(null, form.ToString(), typeof(Player));
		root.tag = "Player";
		root.layer = (int)WardenLayers.Player;
		Player player = root.GetComponent<Player>();
		player.wardenForm = form;
		root.GetComponent<CharacterController>().center = Vector3.up;
		Make.Object(root.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.6f;
		Make.Object(root.transform, "Soapbox", typeof(SoapboxManager));
		Transform[] locators = new Transform[8];
		string[] names = { "LHand", "RHand", "SwordHip", "AxeHip", "TorchBack", "HammerBack", "AxeBack", "Hat" };
		for (int i = 0; i < names.Length; i++)
			locators[i] = Make.Object(root.transform, names[i]).transform;
		player.locators.lHand = locators[0];
		player.locators.rHand = locators[1];
		player.locators.swordHip = locators[2];
		player.locators.axeHip = locators[3];
		player.locators.torchBack = locators[4];
		player.locators.hammerBack = locators[5];
		player.locators.axeBack = locators[6];
		player.locators.hat = locators[7];
		player.fullHairObj = Make.Object(root.transform, "FullHair");
		player.hatHairObj = Make.Object(root.transform, "HatHair");
		player.faceAnim = Make.Object<Animator>(root.transform, "Face");
		player.dodgeCurve = Make.Curve(0f, 12f, 0.6f, 0f);
		return player;
	}

	/// <summary>
	/// A weapon pickup: its solid box, the trigger sphere the player reaches it by, its body, renderer and sounds, its
	/// glow, hand point and trail.
	/// </summary>
	static NewWeapon Weapon(string name, NewWeapon.Styles style)
	{
		GameObject root = Make.Object(null, name, typeof(BoxCollider), typeof(SphereCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(SoapboxManager), typeof(PointOfInterest), typeof(NewWeapon));
		root.tag = "Entities/Weapon";
		root.GetComponent<SphereCollider>().isTrigger = true;
		Make.Object(root.transform, "ShellGlow", typeof(MeshRenderer));
		Make.Object(root.transform, "Locator-HandPoint");
		Make.Object(root.transform, "Trail", typeof(MeleeWeaponTrail));
		NewWeapon weapon = root.GetComponent<NewWeapon>();
		weapon.style = style;
		return weapon;
	}
}
