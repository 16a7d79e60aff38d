// Stand-in for Unity's UnityEngine.LineRenderer and TrailRenderer: colours, positions and trail time kept, nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>Draws nothing; keeps its colours and its two positions.</summary>
	public class LineRenderer : Renderer
	{
		internal Color startColor = Color.white, endColor = Color.white;
		/// <summary>The line's points; replaced, never changed in place, as clones may share the array.</summary>
		internal Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			Vector3[] changed = (Vector3[])positions.Clone();
			changed[index] = position;
			positions = changed;
		}
	}

	/// <summary>Draws nothing; keeps how long the trail lasts.</summary>
	public class TrailRenderer : Renderer
	{
		/// <summary>Seconds a trail point lasts.</summary>
		public float time { get; set; } = 5f;
	}
}
