// Stand-in for Unity's UnityEngine.PlayerPrefs: settings kept in the file PlayerPrefs.txt in Application.dataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Named ints and floats that outlive the program. Each change is written to the file at once.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string file
		{
			get { return Path.Combine(Engine.dataPath, "PlayerPrefs.txt"); }
		}

		/// <summary>Forgets what was read, so the file is read again when next asked.</summary>
		internal static void Reload()
		{
			values = null;
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0)
							values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Engine.dataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines.ToArray());
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			int result;
			return Values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value;
			float result;
			return Values.TryGetValue(key, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}
}
