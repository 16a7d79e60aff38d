// Part of the Unity stand-in: Instantiate's copy of an object tree, with Unity's rules for which fields are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// Clones a GameObject tree with its components. Serialized fields are copied (public or [SerializeField],
	/// of a type Unity serializes); references into the cloned tree are pointed at the clones.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// Nesting is cut off at this depth: Copy returns null past it, and FillDefaults leaves the
		/// field null. Unity's serializer stops at a depth of 10.
		/// </summary>
		const int MaxDepth = 7;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
				return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);

			Dictionary<object, object> map = new Dictionary<object, object>();
			Engine.BeginBuild();
			GameObject clone;
			try
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				Transform root = clone.transform;
				root.localPos = position ?? source.transform.position;
				root.localRot = rotation ?? source.transform.rotation;
				root.localScl = source.transform.localScl;
			}
			finally
			{
				Engine.EndBuild();
			}
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.layer = source.layer;
			clone.tag = source.tag;
			clone.SetActive(source.activeSelf);
			map[source] = clone;
			map[source.transform] = clone.transform;
			if (parent != null)
			{
				clone.transform.SetParent(parent, false);
				clone.transform.localPos = source.transform.localPos;
				clone.transform.localRot = source.transform.localRot;
				clone.transform.localScl = source.transform.localScl;
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.AttachComponent(copy);
				Engine.ComponentAdded(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, clone.transform, map);
			return clone;
		}

		/// <summary>
		/// Gives a new component's serialized fields the values Unity's serializer gives them, never null:
		/// "" for strings, empty arrays, lists and curves, and new instances of serializable classes.
		/// </summary>
		internal static void FillDefaults(object target, int depth = 0)
		{
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(Declared))
				{
					if (field.IsNotSerialized || field.IsInitOnly || field.IsLiteral || field.GetValue(target) != null)
						continue;
					Type type = field.FieldType;
					if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || !Serializable(type) || typeof(Object).IsAssignableFrom(type))
						continue;
					if (type == typeof(string))
						field.SetValue(target, "");
					else if (type.IsArray)
						field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else if (type == typeof(AnimationCurve) || (type.IsClass && depth < MaxDepth && type.GetConstructor(Type.EmptyTypes) != null))
					{
						object value = Activator.CreateInstance(type);
						field.SetValue(target, value);
						if (!(value is AnimationCurve) && !(value is IList))
							FillDefaults(value, depth + 1);
					}
				}
		}

		/// <summary>Copies the fields Unity would serialize from one object to another.</summary>
		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in t.GetFields(Declared))
				{
					if (field.IsNotSerialized || field.IsInitOnly || field.IsLiteral)
						continue;
					if (!engineType && !((field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && Serializable(field.FieldType)))
						continue;
					field.SetValue(to, Copy(field.GetValue(from), map, depth));
				}
			}
		}

		static bool Serializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(type.GetGenericArguments()[0]);
			if (type.Assembly == typeof(Object).Assembly)
				return true;
			return type.IsSerializable && !type.IsGenericType && !type.IsInterface && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type);
		}

		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
				return null;
			object mapped;
			if (value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || (!type.IsArray && type.Assembly == typeof(Object).Assembly))
				return value;
			if (depth >= MaxDepth)
				return null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type, type.GetProperty("Capacity").GetValue(value, null));
				foreach (object item in (IList)value)
					copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			object instance = type.IsValueType || type.GetConstructor(Type.EmptyTypes) == null
				? FormatterServices.GetUninitializedObject(type)
				: Activator.CreateInstance(type, true);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}
	}
}
