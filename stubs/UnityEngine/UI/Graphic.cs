// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, Image and Text: colour, fill, sprite and text kept; nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Base class of the drawn UI elements; keeps their colour.
	/// </summary>
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	/// <summary>
	/// A graphic that a UI mask can clip.
	/// </summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>
	/// A UI image: its sprite and how much of it is filled.
	/// </summary>
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>The filled share, clamped to 0..1 as in Unity.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	/// <summary>
	/// A UI label; null is kept as the empty string, as in Unity.
	/// </summary>
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}
}
