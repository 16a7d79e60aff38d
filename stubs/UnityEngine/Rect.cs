// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle given by position and size.
namespace UnityEngine
{
	/// <summary>
	/// A 2D rectangle with its minimum corner at (x, y).
	/// </summary>
	[System.Serializable]
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		/// <summary>Width and height.</summary>
		public Vector2 size
		{
			get { return new Vector2(m_Width, m_Height); }
		}
	}
}
