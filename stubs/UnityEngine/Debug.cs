// Stand-in for Unity's UnityEngine.Debug: logs to the console; errors and warnings are also kept in Engine.errors.
using System;

namespace UnityEngine
{
	/// <summary>Writes the game's log.</summary>
	public sealed class Debug
	{
		public static void Log(object message)
		{
			if (Engine.logToConsole)
				Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Engine.errors.Add("Warning: " + message);
			if (Engine.logToConsole)
				Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Engine.errors.Add("Error: " + message);
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		/// <summary>Pauses the editor; the player goes on.</summary>
		public static void Break()
		{
		}
	}
}
