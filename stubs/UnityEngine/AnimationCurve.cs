// Stand-in for Unity's UnityEngine.AnimationCurve: a curve of (time, value) keys evaluated by linear interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A curve through (time, value) keys. Evaluate interpolates linearly between keys (Unity's curves are
	/// smooth; the stand-in only needs the shape), holds the end values outside the keys, and gives 0 with no keys.
	/// </summary>
	[Serializable]
	public sealed class AnimationCurve
	{
		readonly List<float> m_Times = new List<float>();
		readonly List<float> m_Values = new List<float>();

		/// <summary>Adds a key, keeping the keys sorted by time.</summary>
		public void AddKey(float time, float value)
		{
			int index = m_Times.Count;
			while (index > 0 && m_Times[index - 1] > time)
				index--;
			m_Times.Insert(index, time);
			m_Values.Insert(index, value);
		}

		public float Evaluate(float time)
		{
			int count = m_Times.Count;
			if (count == 0)
				return 0f;
			if (time <= m_Times[0])
				return m_Values[0];
			if (time >= m_Times[count - 1])
				return m_Values[count - 1];
			int i = 1;
			while (m_Times[i] < time)
				i++;
			float span = m_Times[i] - m_Times[i - 1];
			float t = span > 0f ? (time - m_Times[i - 1]) / span : 1f;
			return m_Values[i - 1] + (m_Values[i] - m_Values[i - 1]) * t;
		}
	}
}
