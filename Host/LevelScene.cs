using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using SolriVia;
using TMPro;

/// <summary>
/// The objects every level scene holds, blank: the player (a placeholder the persistent player takes over), the
/// camera rig, the HUD canvas, the spawn points, a flat ground to stand on, and the scene's services (weapon list,
/// ambient light, voices, combat music, event system). No level content.
/// </summary>
public static class LevelScene
{
	public static void Build()
	{
		Make.Object<EventSystem>(null, "EventSystem");
		Hud();
		CamRig();
		Make.Object<WeaponPrefabs>(null, "WeaponPrefabs").weaponPrefabs.AddRange(Assets.Weapons);
		Make.Object<AmbientLightController>(null, "AmbientLight");
		Make.Object(null, "Voices", typeof(SoapboxManager), typeof(Voices));
		Make.Object(null, "CombatMusic", typeof(AudioSource), typeof(JukeboxCombatMusicHandler));
		Make.Object(null, "SpawnPoints");
		GameObject ground = Make.Object(null, "Ground", typeof(BoxCollider));
		ground.layer = (int)WardenLayers.LevelStatic;
		ground.transform.position = Vector3.down * 0.5f;
		ground.transform.localScale = new Vector3(1000f, 1f, 1000f);
		Player player = (Player)Object.Instantiate(Assets.Wardens[0], Vector3.zero, Quaternion.identity);
		player.name = "Player";
	}

	/// <summary>The camera rig: its camera (the main one, with its image effects and hurt flash) and focus point.</summary>
	static void CamRig()
	{
		GameObject rig = Make.Object(null, "CamRig");
		Transform point = Make.Object(Make.Object(rig.transform, "CamOffset").transform, "CamPoint").transform;
		GameObject cam = Make.Object(point, "Camera", typeof(Camera), typeof(DepthOfField), typeof(Antialiasing), typeof(SENaturalBloomAndDirtyLens), typeof(Grayscale), typeof(PlayerHurtGreyFlash));
		cam.tag = "MainCamera";
		cam.GetComponent<PlayerHurtGreyFlash>().greyscaleCurve = Make.Curve(0f, 0f, 0.55f, 1f, 1.1f, 0f);
		Make.Object(rig.transform, "DofFocus");
		rig.AddComponent<CamRig>().globalMixer = Assets.mixer;
	}

	/// <summary>The HUD canvas, laid out as UGUIManager finds its panels, with the pause menu's objectives and lore page.</summary>
	static void Hud()
	{
		Transform hud = Make.Object(null, "HUD", typeof(CanvasScaler)).transform;
		Transform weapons = Make.Object(Make.Object(hud, "GameGUI").transform, "Weapons").transform;
		foreach (string slot in new[] { "Item1", "Item2", "Item3", "Torch" })
		{
			Transform icon = Make.Object(weapons, slot, typeof(Animator)).transform;
			Make.Object<Image>(icon, "Icon");
			Make.Object<Image>(icon, "WearMask");
		}
		Make.Object(weapons, "Glow");
		Make.Object(hud, "BloodPanel", typeof(Animator));
		GameObject loading = Make.Object(hud, "LoadingPanel");
		Make.Object<Text>(loading.transform, "Text");
		loading.SetActive(false);
		Transform pause = Make.Object(hud, "PauseMenu", typeof(PauseMenuManager)).transform;
		MainMenuScene.Options(pause, false);
		Make.Object<TextMeshProUGUI>(Make.Object(pause, "Objectives", typeof(ObjectivesManager)).transform, "ObjectivesText");
		pause.GetComponent<PauseMenuManager>().lore = LorePage();
		Make.Object(hud, "Letterbox");
		Make.Object(hud, "Dialogue", typeof(DialogueDisplay));
		Make.Object(hud, "Curtain", typeof(Curtain), typeof(Image));
		Make.Object(hud, "BossHealthBar", typeof(Image), typeof(BossHealthBar));
		Make.Object(hud, "GUISounds", typeof(SoapboxManager));
		hud.gameObject.AddComponent<UGUIManager>().loadingString = Engine.CreateAsset<TextAsset>("LoadingString", "<String EN=\"Loading\"/>");
	}

	/// <summary>The lore page, a root panel as LoreMenuManager finds it: the shown log's title and body, and the prefab of its list's entries.</summary>
	static LoreMenuManager LorePage()
	{
		LoreMenuManager lore = Make.Object<LoreMenuManager>(Make.Object(null, "NewMenuPanel").transform, "LorePanel");
		Transform display = Make.Object(lore.transform, "LoreDisplay").transform;
		Make.Object<TextMeshProUGUI>(display, "Title");
		Make.Object<TextMeshProUGUI>(display, "Body");
		lore.loreGUIPrefab = Engine.BuildAsset(() =>
		{
			GUI_LoreLog entry = Make.Object<GUI_LoreLog>(null, "LoreLogEntry");
			Make.Object<TextMeshProUGUI>(entry.transform, "Title");
			return entry;
		});
		return lore;
	}
}
