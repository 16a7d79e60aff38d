// Stand-in for Unity's UnityEngine.SceneManagement: scenes by name and build index, single and additive loads.
// A scene's objects are built by Engine.sceneBuilder; an unknown scene loads empty, keeping DontDestroyOnLoad objects.
namespace UnityEngine.SceneManagement
{
	/// <summary>How a scene load treats the scenes already loaded.</summary>
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	/// <summary>A loaded scene, found by name.</summary>
	public struct Scene
	{
		readonly int handle;
		readonly string sceneName;

		internal Scene(int handle, string name)
		{
			this.handle = handle;
			sceneName = name;
		}

		public string name
		{
			get { return sceneName; }
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.handle == b.handle;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a.handle != b.handle;
		}

		public override bool Equals(object other)
		{
			return other is Scene && (Scene)other == this;
		}

		public override int GetHashCode()
		{
			return handle;
		}
	}

	/// <summary>
	/// Loads and unloads scenes. A load takes effect at the start of the next frame.
	/// </summary>
	public class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return Engine.activeScene;
		}

		public static Scene GetSceneByName(string name)
		{
			return Engine.loadedScenes.Find(s => s.name == name);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!Engine.loadedScenes.Contains(scene))
				return false;
			Engine.activeScene = Engine.constructionScene = scene;
			return true;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadSceneAsync(sceneBuildIndex);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Engine.QueueSceneLoad(sceneName, false);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.buildScenes.Count)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return Engine.QueueSceneLoad(Engine.buildScenes[sceneBuildIndex], false);
		}

		/// <summary>Unloads the named scene now; false when it is not loaded.</summary>
		public static bool UnloadScene(string sceneName)
		{
			return Engine.UnloadNow(sceneName);
		}
	}
}
