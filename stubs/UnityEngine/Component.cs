// Stand-in for Unity's UnityEngine.Component: a part of a GameObject, with the lookups on its object.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Base class of everything attached to a GameObject.
	/// </summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			return owner.components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return transform.CollectInChildren<T>(false).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return transform.CollectInChildren<T>(includeInactive).ToArray();
		}

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}

		/// <summary>The engine's own components hear of their lifecycle here (MonoBehaviours get messages instead).</summary>
		internal virtual void OnEngineAwake()
		{
		}

		internal virtual void OnEngineDestroy()
		{
		}
	}
}
