// Stand-in for Unity's UnityEngine.Material: named colours, floats and the main texture kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the colours and floats set on it by name. A stand-in material has every property: HasProperty is always
	/// true, an unset colour reads as white and an unset float as 0.
	/// </summary>
	public class Material : Object
	{
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		internal Material(string name)
		{
			this.name = name;
		}

		/// <summary>A copy of the source named "(Instance)", as a renderer makes of a shared material.</summary>
		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			mainTexture = source.mainTexture;
		}

		public Texture mainTexture { get; set; }

		public bool HasProperty(string name)
		{
			return true;
		}

		public Color GetColor(string name)
		{
			Color value;
			return colors.TryGetValue(name, out value) ? value : Color.white;
		}

		public void SetColor(string name, Color value)
		{
			colors[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			floats.TryGetValue(name, out value);
			return value;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}
	}
}
