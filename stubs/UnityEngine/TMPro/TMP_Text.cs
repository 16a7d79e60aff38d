// Stand-in for the TextMesh Pro asset's TMPro.TMP_Text, TMPro.TextMeshPro and TMPro.TextMeshProUGUI: text and colour kept; nothing drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Base class of TextMesh Pro text; keeps the text and, through the colour, its alpha.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = string.Empty;

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>The alpha of the text colour.</summary>
		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
			}
		}
	}

	/// <summary>
	/// TextMesh Pro text placed in the world.
	/// </summary>
	public class TextMeshPro : TMP_Text
	{
	}

	/// <summary>
	/// TextMesh Pro text on a UI canvas.
	/// </summary>
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
