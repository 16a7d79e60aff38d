using UnityEngine;
using UnityEngine.UI;
using SolriVia;

/// <summary>
/// The game's HUD canvas, reached through WardenBehaviour.uGUI. Its panels are its children, found by path when it
/// wakes: GameGUI (with Weapons: Item1 to Item3, Torch and Glow), BloodPanel, LoadingPanel (with Text), PauseMenu
/// and Letterbox; its GUI sounds are the SoapboxManager among its children.
/// </summary>
public class UGUIManager : MonoBehaviour
{
	#region Fields
	public static UGUIManager instance;

	/// <summary>Whether the HUD is hidden (no reticle for a slow-motion kill then).</summary>
	public static bool guiHidden;

	[Tooltip("The loading panel's localized word for loading")]
	public TextAsset loadingString;

	[HideInInspector] public CanvasScaler scaler;
	[HideInInspector] public SoapboxManager guiSounds;
	[HideInInspector] public FaceButtonSet faceButtons = new FaceButtonSet();
	[HideInInspector] public Panel gameGUI, bloodPanel;
	[HideInInspector] public LoadingPanel loadingPanel;
	[HideInInspector] public MenuPanel menu;
	[HideInInspector] public LetterboxPanel letterbox;
	[HideInInspector] public WeaponsPanel weapons;
	#endregion

	void Awake()
	{
		instance = this;
		scaler = GetComponent<CanvasScaler>();
		guiSounds = GetComponentInChildren<SoapboxManager>();
		gameGUI = new Panel("GameGUI", transform);
		bloodPanel = new Panel("BloodPanel", transform);
		loadingPanel = new LoadingPanel("LoadingPanel", transform);
		menu = new MenuPanel("PauseMenu", transform);
		letterbox = new LetterboxPanel("Letterbox", transform);
		weapons = new WeaponsPanel("GameGUI/Weapons", transform);
	}

	/// <summary>The pause menu starts closed, once its options have started and applied what was saved.</summary>
	void Start()
	{
		menu.InstantHide();
	}

	#region Panels
	/// <summary>
	/// A part of the HUD: the object at the path under the parent (or from a root, with no parent), shown and hidden.
	/// </summary>
	public class Panel
	{
		protected readonly GameObject gameObject;
		public Animator anim;

		public Panel(string path, Transform parent)
		{
			gameObject = parent ? parent.FindChild(path).gameObject : GameObject.Find(path);
			anim = gameObject.GetComponent<Animator>();
		}

		public void Show()
		{
			gameObject.SetActive(true);
			if (anim)
				anim.SetTrigger("Show");
		}

		public void Hide()
		{
			if (anim)
				anim.SetTrigger("Hide");
			gameObject.SetActive(false);
		}

		public void InstantHide()
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>The loading panel, with the text that counts the load.</summary>
	public class LoadingPanel : Panel
	{
		public Text text;

		public LoadingPanel(string path, Transform parent) : base(path, parent)
		{
			text = gameObject.transform.FindChild("Text").GetComponent<Text>();
		}
	}

	/// <summary>The pause menu, which shows the objectives as they stand when it opens.</summary>
	public class MenuPanel : Panel
	{
		public MenuPanel(string path, Transform parent) : base(path, parent)
		{
		}

		public void Open()
		{
			Show();
			ObjectivesManager.Refresh();
		}

		public void Close()
		{
			Hide();
		}
	}

	/// <summary>The letterbox bars, scaled in and out for cutscenes.</summary>
	public class LetterboxPanel : Panel
	{
		public Transform trans2D;

		public LetterboxPanel(string path, Transform parent) : base(path, parent)
		{
			trans2D = gameObject.transform;
		}
	}

	/// <summary>The d-pad: three weapon icons and the torch's, and the glow over the one in use.</summary>
	public class WeaponsPanel : Panel
	{
		public DPadIcon[] itemIcons;
		public DPadIcon torchIcon;
		readonly Transform glow;

		public WeaponsPanel(string path, Transform parent) : base(path, parent)
		{
			Transform panel = gameObject.transform;
			itemIcons = new[] { new DPadIcon(panel.FindChild("Item1")), new DPadIcon(panel.FindChild("Item2")), new DPadIcon(panel.FindChild("Item3")) };
			torchIcon = new DPadIcon(panel.FindChild("Torch"));
			glow = panel.FindChild("Glow");
		}

		/// <summary>Turns the glow to the d-pad direction at the angle.</summary>
		public void ShowGlow(float angle)
		{
			glow.localEulerAngles = new Vector3(0f, 0f, angle);
		}

		/// <summary>One d-pad icon: its animator, its image and the mask that shows its wear.</summary>
		public class DPadIcon
		{
			public Animator anim;
			public Image icon;
			public Image wearMask;

			public DPadIcon(Transform slot)
			{
				anim = slot.GetComponent<Animator>();
				icon = slot.FindChild("Icon").GetComponent<Image>();
				wearMask = slot.FindChild("WearMask").GetComponent<Image>();
			}
		}
	}
	#endregion

	#region Face buttons
	/// <summary>The prompts by the controller's face buttons.</summary>
	public class FaceButtonSet
	{
		public FaceButton a = new FaceButton(), b = new FaceButton(), x = new FaceButton(), y = new FaceButton();
	}

	/// <summary>A face button's prompt: its words, and whether it is lit.</summary>
	public class FaceButton
	{
		public string text = "";
		public bool lit;
	}
	#endregion
}
