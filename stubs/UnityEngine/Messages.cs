// Part of the Unity stand-in: finds and calls the game's message methods (Awake, Update, OnTriggerEnter...) by name, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Calls methods by name on MonoBehaviours, whatever their access, the most derived one first.
	/// </summary>
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>The method of that name the type or its game-side bases declare, or null.</summary>
		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!cache.TryGetValue(type, out methods))
				cache[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (methods.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length < found.GetParameters().Length))
						found = m;
				if (found != null)
					break;
			}
			methods[name] = found;
			return found;
		}

		/// <summary>
		/// Calls the named method on the behaviour if it has one, handing on the argument where it takes one;
		/// a method that returns IEnumerator is started as a coroutine. Returns whether there was a method.
		/// </summary>
		internal static bool Call(MonoBehaviour behaviour, string name, object arg = null)
		{
			MethodInfo method = Find(behaviour.GetType(), name);
			if (method == null)
				return false;
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { arg };
			try
			{
				IEnumerator routine = method.Invoke(behaviour, args) as IEnumerator;
				if (routine != null)
					behaviour.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException);
			}
			return true;
		}

		/// <summary>Calls the named method on every MonoBehaviour of the object; returns whether any had it.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed)
					any |= Call(behaviour, name, arg);
			}
			return any;
		}
	}
}
