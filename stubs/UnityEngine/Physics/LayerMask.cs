// Stand-in for Unity's UnityEngine.LayerMask: the project's layer table by name and number, and masks as ints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A set of layers as a bit mask (bit n = layer n). The layer table names the layers the game's code uses, at the
	/// project's numbers.
	/// </summary>
	[Serializable]
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Entities/Player", 9 },
			{ "Level/LevelGeom", 10 },
			{ "Trigger/Player", 15 },
			{ "Zones/LedgeZone", 17 },
			{ "Zones/ClimbZone", 18 },
			{ "Trigger/Enemy", 21 },
			{ "Trigger", 24 },
			{ "Zones/LadderZone", 25 },
		};

		int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The mask holding the named layers; names not in the table add nothing.</summary>
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}

		/// <summary>The number of the named layer, or -1 for a name not in the table.</summary>
		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
