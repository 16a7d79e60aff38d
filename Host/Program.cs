using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the Unity player's part. It sets up the engine stand-in (the data folder beside the program),
/// runs the start-up methods, loads the first scene, then runs frames as typed commands say (see README.md).
/// </summary>
public static class Program
{
	const string Help = "press|hold|release <action>, axis <action> <value>, key <KeyCode>, click [object/]<handler> [arg], load <scene>, run [frames], wait <seconds>, state, quit";

	public static int Main()
	{
		Engine.dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		Engine.resourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		Engine.Reset();
		UnityEngine.Random.InitState(Environment.TickCount);
		Scenes.Register();
		Engine.RunStartupMethods(typeof(Player).Assembly);
		SceneManager.LoadScene(0);
		Engine.Run(1);
		Console.WriteLine("Commands: " + Help);

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			try
			{
				if (!Execute(words))
					break;
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
		return 0;
	}

	/// <summary>Carries out one command; false to quit.</summary>
	static bool Execute(string[] words)
	{
		string arg = words.Length > 1 ? words[1] : null;
		switch (words[0])
		{
			case "press": Rewired.HostInput.Press(arg); break;
			case "hold": Rewired.HostInput.Hold(arg); break;
			case "release": Rewired.HostInput.Release(arg); break;
			case "axis": Rewired.HostInput.SetAxis(arg, float.Parse(words[2], CultureInfo.InvariantCulture)); break;
			case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
			case "click": Click(arg, words.Length > 2 ? words[2] : null); break;
			case "load": WardenSceneManager.LoadScene(string.Join(" ", words.Skip(1).ToArray())); Engine.Run(1); break;
			case "run": Engine.Run(arg == null ? 1 : int.Parse(arg)); break;
			case "wait": Engine.RunFor(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "state": PrintState(); break;
			case "quit": return false;
			default: Console.WriteLine("Commands: " + Help); break;
		}
		return true;
	}

	/// <summary>
	/// Calls a UI handler by name, as Unity's event system does for a click: on the named object, or on the first
	/// active behaviour that has it; the argument is read as the handler's parameter type.
	/// </summary>
	static void Click(string handler, string value)
	{
		string objectName = null;
		int slash = handler.LastIndexOf('/');
		if (slash >= 0)
		{
			objectName = handler.Substring(0, slash);
			handler = handler.Substring(slash + 1);
		}
		foreach (GameObject go in Engine.LiveObjects())
		{
			if (!go.activeInHierarchy || (objectName != null && go.name != objectName))
				continue;
			foreach (MonoBehaviour behaviour in go.transform.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = behaviour.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method == null)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = parameters.Length == 0 ? null : new[] { Convert.ChangeType(value, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
				method.Invoke(behaviour, args);
				Console.WriteLine("clicked " + go.name + "." + handler);
				return;
			}
		}
		Console.WriteLine("! no active object has " + handler);
	}

	static void PrintState()
	{
		Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + "   time: " + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture));
		GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
		Console.WriteLine("selected: " + (selected ? selected.name : "none"));
		if (Player.instance)
			Console.WriteLine("player: " + Player.instance.wardenForm + " at " + Player.instance.pos + " state " + Player.instance.state + "  hp " + Player.hp + "/" + Player.maxHp + "  motes " + Player.motes);
		SaveSystem saves = SaveSystem.instance;
		Console.WriteLine("saves: " + (saves == null ? 0 : saves.ReadAllSaves().Count));
	}
}
