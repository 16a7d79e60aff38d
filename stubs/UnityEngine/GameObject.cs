// Stand-in for Unity's UnityEngine.GameObject: components, hierarchy activity, tags, layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Whether SendMessage logs an error when no method receives it.</summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	/// <summary>
	/// An object in a scene: a Transform and the components added to it.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal Scene scene;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] bool isActiveSelf = true;
		[NonSerialized] Transform trans;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			scene = Engine.constructionScene;
			trans = new Transform();
			AttachComponent(trans);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return trans; }
		}

		/// <summary>The layer the object is in, 0 to 31.</summary>
		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public bool activeSelf
		{
			get { return isActiveSelf; }
		}

		/// <summary>Active itself and under active parents.</summary>
		public bool activeInHierarchy
		{
			get { return isActiveSelf && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>True for objects in a loaded scene, that get the engine's messages.</summary>
		internal bool isLive
		{
			get { return !destroyed && !isAsset && activeInHierarchy; }
		}

		#region Components
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (object attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in ((RequireComponent)attribute).types)
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			Component component = (Component)Activator.CreateInstance(type, true);
			Cloner.FillDefaults(component);
			AttachComponent(component);
			Engine.ComponentAdded(component);
			return component;
		}

		internal void AttachComponent(Component component)
		{
			component.owner = this;
			components.Add(component);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			List<T> found = trans.CollectInChildren<T>(false);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return trans.CollectInChildren<T>(false).ToArray();
		}
		#endregion

		#region Activity
		/// <summary>
		/// Activates or deactivates the object; those whose activity in the hierarchy changes get OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			if (isActiveSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			isActiveSelf = value;
			if (wasActive != activeInHierarchy && !isAsset)
				Engine.ActivityChanged(this, activeInHierarchy);
		}
		#endregion

		#region Find and messages
		/// <summary>
		/// Finds an active object by name, or by a path of names from a root ("a/b").
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					if (go.transform.parent == null && go.name == path.Split('/')[0])
					{
						Transform found = path.IndexOf('/') < 0 ? go.transform : go.transform.FindChild(path.Substring(path.IndexOf('/') + 1));
						if (found != null && found.gameObject.activeInHierarchy)
							return found.gameObject;
					}
				}
				else if (go.name == name)
					return go;
			}
			return null;
		}

		/// <summary>
		/// Calls the named method on every MonoBehaviour of this object that has one.
		/// </summary>
		public void SendMessage(string methodName)
		{
			SendMessage(methodName, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the named method, handing on the value to a method that takes one.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion
	}
}
