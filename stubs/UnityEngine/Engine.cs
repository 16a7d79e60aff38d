// Part of the Unity stand-in: what the Unity player does and has no public API for. The host program and the
// tests step frames, feed input, name the build's scenes and build a scene's objects through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The stand-in's own frame loop, object registry, scenes and input. Not part of Unity's API.
	/// </summary>
	public static class Engine
	{
		#region State
		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>> invokes = new List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>>();
		static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static int buildDepth;
		internal static bool buildingAsset;

		internal static readonly List<Scene> loadedScenes = new List<Scene>();
		internal static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
		internal static Scene activeScene;
		internal static Scene constructionScene;
		internal static Scene dontDestroyScene;
		static int sceneHandles;

		internal static float time, unscaledTime, fixedTime, deltaTime, unscaledDeltaTime, timeScale, fixedDeltaTime, levelLoadTime;
		internal static bool inFixedStep;

		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysTapped = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<int> mouseDown = new HashSet<int>();

		/// <summary>The scenes in the build, by build index.</summary>
		public static readonly List<string> buildScenes = new List<string>();

		/// <summary>Builds the objects a scene holds when it loads, given the scene's name (the host's part).</summary>
		public static Action<string> sceneBuilder;

		/// <summary>Exceptions the game's code threw inside engine calls (Unity logs them and goes on).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>Every error and warning logged through Debug.</summary>
		public static readonly List<string> errors = new List<string>();

		/// <summary>Whether Debug.Log messages are written to the console.</summary>
		public static bool logToConsole = true;

		/// <summary>Set by Application.Quit; the URLs Application.OpenURL was given.</summary>
		public static bool quitRequested;
		public static readonly List<string> openedUrls = new List<string>();

		/// <summary>Where Application.dataPath points, and the folder Resources.Load reads.</summary>
		public static string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		public static string resourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

		/// <summary>The size of the screen the player draws to (nothing is drawn).</summary>
		public static int screenWidth = 1920, screenHeight = 1080;

		/// <summary>Frames run since the last reset.</summary>
		public static int frameCount { get; private set; }

		static Engine()
		{
			Reset();
		}
		#endregion

		#region Host controls
		/// <summary>
		/// Destroys every object (with OnDisable and OnDestroy, as when the program ends), drops every scene, timer and input
		/// state, and starts over in one empty scene.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject root in roots.ToArray())
				if (!root.destroyed)
					DestroyNow(root);
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			roots.Clear();
			behaviours.Clear();
			startQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingAwake.Clear();
			buildDepth = 0;
			buildingAsset = false;
			loadedScenes.Clear();
			sceneLoads.Clear();
			dontDestroyScene = new Scene(++sceneHandles, "DontDestroyOnLoad");
			activeScene = constructionScene = new Scene(++sceneHandles, "Untitled");
			loadedScenes.Add(activeScene);
			time = unscaledTime = fixedTime = deltaTime = unscaledDeltaTime = levelLoadTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
			keysHeld.Clear();
			keysDown.Clear();
			keysUp.Clear();
			keysTapped.Clear();
			axes.Clear();
			mouseDown.Clear();
			Input.mouse = Vector3.zero;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			exceptions.Clear();
			errors.Clear();
			quitRequested = false;
			openedUrls.Clear();
			PlayerPrefs.Reload();
			EventSystems.EventSystem.ResetState();
			RenderSettings.ResetState();
			QualitySettings.ResetState();
			Screen.ResetState();
			RenderTexture.ResetState();
			Physics.ResetState();
			Resources.cache.Clear();
			Random.InitState(0);
		}

		/// <summary>
		/// Builds objects as a scene holds them: Awake and OnEnable wait until all of them exist.
		/// </summary>
		public static void Build(Action build)
		{
			BeginBuild();
			try
			{
				build();
			}
			finally
			{
				EndBuild();
			}
		}

		/// <summary>
		/// Builds a prefab: the objects made inside stay outside every scene and get no messages; Instantiate clones them.
		/// </summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			bool wasBuildingAsset = buildingAsset;
			buildingAsset = true;
			try
			{
				return build();
			}
			finally
			{
				buildingAsset = wasBuildingAsset;
			}
		}

		/// <summary>Runs every [RuntimeInitializeOnLoadMethod] method of the assembly, as the player does at start-up.</summary>
		public static void RunStartupMethods(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
						method.Invoke(null, null);
		}

		/// <summary>Runs the given number of frames of the given length in seconds.</summary>
		public static void Run(int frames, float seconds = 1f / 60f)
		{
			for (int i = 0; i < frames; i++)
				Step(seconds);
		}

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void RunFor(float seconds, float frame = 1f / 60f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += frame)
				Step(frame);
		}

		/// <summary>Holds a key down from the next frame until released.</summary>
		public static void HoldKey(KeyCode key)
		{
			if (keysHeld.Add(key))
				keysDown.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			if (keysHeld.Remove(key))
				keysUp.Add(key);
		}

		/// <summary>Presses a key for the next frame; it is released the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			HoldKey(key);
			keysTapped.Add(key);
		}

		/// <summary>Sets an input axis (Input.GetAxis) until it is set again.</summary>
		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		/// <summary>Presses a mouse button for the next frame, at a screen position.</summary>
		public static void ClickMouse(int button, Vector3 position)
		{
			Input.mouse = position;
			mouseDown.Add(button);
		}

		/// <summary>
		/// Attaches a state machine behaviour to a state of the animator, as an animator controller holds it.
		/// </summary>
		public static T AddStateBehaviour<T>(Animator animator, string stateName) where T : StateMachineBehaviour
		{
			return animator.AddBehaviour<T>(stateName);
		}

		/// <summary>
		/// Makes an asset a scene would refer to (a material, an audio mixer, a sprite, a text...), by the asset type's
		/// own constructor: its name, and for a TextAsset its text.
		/// </summary>
		public static T CreateAsset<T>(params object[] args) where T : Object
		{
			return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);
		}

		/// <summary>The objects in the loaded scenes, in the order they were made.</summary>
		public static IEnumerable<GameObject> LiveObjects()
		{
			return objects.Where(go => !go.destroyed && !go.isAsset).ToList();
		}
		#endregion

		#region The frame
		/// <summary>
		/// Runs one frame in Unity's order: scene loads, Start, fixed steps, Update, coroutines and Invoke,
		/// LateUpdate, then the destroys that fall due.
		/// </summary>
		public static void Step(float seconds = 1f / 60f)
		{
			frameCount++;
			ProcessSceneLoads();
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			unscaledTime += seconds;
			time += deltaTime;

			RunStarts();
			float maxFixed = Math.Max(0f, time - 0.3333f);
			if (fixedTime < maxFixed)
				fixedTime = maxFixed;
			while (fixedTime + fixedDeltaTime <= time + 1e-6f)
			{
				fixedTime += fixedDeltaTime;
				inFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
					Physics.Simulate();
					StepCoroutines(true);
				}
				finally
				{
					inFixedStep = false;
				}
			}
			RunStarts();
			CallAll("Update");
			StepCoroutines(false);
			RunInvokes();
			NavMeshAgent.StepAgents();
			Animator.StepAnimators();
			CallAll("LateUpdate");
			ProcessDestroys();

			keysDown.Clear();
			keysUp.Clear();
			mouseDown.Clear();
			foreach (KeyCode key in keysTapped)
				ReleaseKey(key);
			keysTapped.Clear();
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && b.enabled && !b.destroyed && b.owner.isLive)
					Messages.Call(b, message);
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] queue = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour b in queue)
				{
					if (b.started || b.destroyed || !b.enabled || !b.owner.isLive)
						continue;
					b.started = true;
					Messages.Call(b, "Start");
				}
			}
		}

		static void StepCoroutines(bool fixedStep)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.finished && !c.Waiting(fixedStep))
					c.Step();
			coroutines.RemoveAll(c => c.finished);
		}

		static void RunInvokes()
		{
			foreach (var invoke in invokes.ToArray())
			{
				if (invoke.Key > time || !invokes.Contains(invoke))
					continue;
				invokes.Remove(invoke);
				MonoBehaviour b = invoke.Value.Key;
				if (b.destroyed)
					continue;
				if (!Messages.Call(b, invoke.Value.Value))
					Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + invoke.Value.Value + " couldn't be called.");
			}
		}

		static void ProcessDestroys()
		{
			foreach (var entry in destroyQueue.ToArray())
			{
				if (entry.Key > time)
					continue;
				destroyQueue.Remove(entry);
				if (!entry.Value.destroyed)
					DestroyNow(entry.Value);
			}
		}
		#endregion

		#region Lifecycle
		internal static void Register(GameObject go)
		{
			if (buildingAsset)
			{
				go.isAsset = true;
				return;
			}
			objects.Add(go);
			roots.Add(go);
		}

		internal static void BeginBuild()
		{
			buildDepth++;
		}

		internal static void EndBuild()
		{
			if (--buildDepth > 0)
				return;
			Component[] pending = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (Component c in pending)
				if (!c.awoken && !c.destroyed && c.owner.isLive)
					Awaken(c);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (c.owner.isAsset)
				return;
			if (b != null)
				behaviours.Add(b);
			if (buildDepth > 0)
				pendingAwake.Add(c);
			else if (c.owner.isLive)
				Awaken(c);
		}

		static void Awaken(Component c)
		{
			c.awoken = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
			{
				c.OnEngineAwake();
				return;
			}
			Messages.Call(b, "Awake");
			if (b.enabled && !b.destroyed && b.owner.isLive)
				Enable(b);
		}

		static void Enable(MonoBehaviour b)
		{
			Messages.Call(b, "OnEnable");
			if (!b.started)
				startQueue.Add(b);
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null)
				return;
			if (enabled)
				Enable(b);
			else
				Messages.Call(b, "OnDisable");
		}

		/// <summary>An object's activity in the hierarchy changed: its live subtree is enabled or disabled.</summary>
		internal static void ActivityChanged(GameObject go, bool active)
		{
			if (go.isAsset || go.destroyed || go.activeInHierarchy != active)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed)
					continue;
				if (active)
				{
					if (!c.awoken)
					{
						if (buildDepth > 0)
						{
							if (!pendingAwake.Contains(c))
								pendingAwake.Add(c);
						}
						else
							Awaken(c);
					}
					else if (c is MonoBehaviour && ((MonoBehaviour)c).enabled)
						Enable((MonoBehaviour)c);
				}
				else if (c.awoken && c is MonoBehaviour)
				{
					if (((MonoBehaviour)c).enabled)
						Messages.Call((MonoBehaviour)c, "OnDisable");
					StopCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					ActivityChanged(child.gameObject, active);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<float, Object>(time + delay, obj));
		}

		/// <summary>Destroys an object (with its children) or a component now, with OnDisable and OnDestroy.</summary>
		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					if (!(c is Transform))
						DestroyComponent(c);
				go.transform.destroyed = true;
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				objects.Remove(go);
				go.destroyed = true;
				return;
			}
			Component component = obj as Component;
			if (component != null)
				DestroyComponent(component);
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken)
			{
				if (b.enabled && b.owner.isLive)
					Messages.Call(b, "OnDisable");
				Messages.Call(b, "OnDestroy");
				StopCoroutines(b);
				CancelInvokes(b);
				behaviours.Remove(b);
			}
			else if (c.awoken)
				c.OnEngineDestroy();
			c.owner.components.Remove(c);
			c.destroyed = true;
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			coroutine.Step();
			if (!coroutine.finished)
				coroutines.Add(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner)
					c.Stop();
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>(time + delay, new KeyValuePair<MonoBehaviour, string>(owner, method)));
		}

		internal static void CancelInvokes(MonoBehaviour owner)
		{
			invokes.RemoveAll(i => i.Value.Key == (object)owner);
		}
		#endregion

		#region Scenes
		/// <summary>Loads the scene in the next frame, or the frame its activation is allowed.</summary>
		internal static AsyncOperation QueueSceneLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation(name, additive);
			sceneLoads.Add(op);
			return op;
		}

		static void ProcessSceneLoads()
		{
			foreach (AsyncOperation op in sceneLoads.ToArray())
			{
				op.progress = 0.9f;
				if (!op.allowSceneActivation)
					continue;
				sceneLoads.Remove(op);
				LoadNow(op.sceneName, op.additive);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void LoadNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject root in roots.ToArray())
					if (root.scene != dontDestroyScene && !root.destroyed)
						DestroyNow(root);
				loadedScenes.Clear();
				destroyQueue.RemoveAll(entry => entry.Value.destroyed);
			}
			Scene scene = new Scene(++sceneHandles, name);
			loadedScenes.Add(scene);
			if (!additive)
			{
				activeScene = scene;
				levelLoadTime = time;
			}
			constructionScene = scene;
			try
			{
				Build(() =>
				{
					if (sceneBuilder != null)
						sceneBuilder(name);
				});
			}
			finally
			{
				constructionScene = activeScene;
			}
			if (!additive)
			{
				int level = buildScenes.IndexOf(name);
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (!b.destroyed && b.owner.isLive)
						Messages.Call(b, "OnLevelWasLoaded", level);
			}
		}

		/// <summary>Unloads a loaded scene now, destroying its objects.</summary>
		internal static bool UnloadNow(string name)
		{
			int index = loadedScenes.FindIndex(s => s.name == name);
			if (index < 0)
				return false;
			Scene scene = loadedScenes[index];
			foreach (GameObject root in roots.ToArray())
				if (root.scene == scene && !root.destroyed)
					DestroyNow(root);
			loadedScenes.RemoveAt(index);
			if (activeScene == scene && loadedScenes.Count > 0)
				activeScene = constructionScene = loadedScenes[0];
			return true;
		}
		#endregion

		#region Errors
		internal static void ReportException(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}
		#endregion
	}
}
