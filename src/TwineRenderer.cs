using System.Collections.Generic;
using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// The game's line and beam effects by name. Each name has one line (a placeholder object with a LineRenderer),
	/// drawn from the start to the end point when played.
	/// </summary>
	public static class TwineRenderer
	{
		static readonly Dictionary<string, LineRenderer> lines = new Dictionary<string, LineRenderer>();

		public static void Play(string name, Vector3 start, Vector3 end)
		{
			LineRenderer line;
			if (!lines.TryGetValue(name, out line) || !line)
				lines[name] = line = new GameObject(name).AddComponent<LineRenderer>();
			line.transform.position = start;
			line.SetPosition(0, start);
			line.SetPosition(1, end);
		}
	}
}
