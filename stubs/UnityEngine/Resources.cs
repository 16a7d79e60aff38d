// Stand-in for Unity's UnityEngine.Resources: loads files from the Resources folder (Engine.resourcesPath).
// A ".prefab" file is a blank prefab placeholder: one line an object, "Path/To/Object: Component, Component",
// the root first; it is built into a template GameObject outside every scene. Any other file is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Loads assets by path (without extension) from the Resources folder.</summary>
	public sealed class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		public static Object Load(string path)
		{
			Object asset;
			if (cache.TryGetValue(path, out asset))
				return asset;
			string dir = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			if (file == null)
				return null;
			string text = File.ReadAllText(file);
			asset = file.EndsWith(".prefab") ? (Object)BuildPrefab(text) : new TextAsset(Path.GetFileName(path), text);
			cache[path] = asset;
			return asset;
		}

		static GameObject BuildPrefab(string text)
		{
			GameObject root = null;
			Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
			Engine.buildingAsset = true;
			try
			{
				foreach (string raw in text.Split('\n'))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					int colon = line.IndexOf(':');
					string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
					int slash = path.LastIndexOf('/');
					GameObject go = new GameObject(path.Substring(slash + 1));
					if (root == null)
						root = go;
					else
						go.transform.SetParent(byPath[path.Substring(0, slash)].transform, false);
					byPath[path] = go;
					if (colon >= 0)
						foreach (string name in line.Substring(colon + 1).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
							go.AddComponent(FindType(name));
				}
			}
			finally
			{
				Engine.buildingAsset = false;
			}
			return root;
		}

		/// <summary>The component type of that name (full or short) in the player's script assemblies, loaded if need be, or in those already loaded.</summary>
		static Type FindType(string name)
		{
			foreach (string assemblyName in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" })
			{
				try
				{
					System.Reflection.Assembly.Load(assemblyName);
				}
				catch (System.IO.IOException)
				{
				}
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type type in SafeTypes(assembly))
					if ((type.FullName == name || type.Name == name) && typeof(Component).IsAssignableFrom(type))
						return type;
			throw new ArgumentException("No component type named " + name);
		}

		static Type[] SafeTypes(System.Reflection.Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null).ToArray();
			}
		}
	}
}
