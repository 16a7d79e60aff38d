// Stand-in for Unity's UnityEngine.UI.CanvasScaler: the scale factor is kept; nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Scales a canvas's UI; only the constant scale factor is kept.
	/// </summary>
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] float m_ScaleFactor = 1f;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}
	}
}
