// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: keeps the selected object; a click is the host calling the handler by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Keeps which object is selected for controller navigation. As in Unity, every enabled event system is
	/// listed in the order enabled, and the first of them is the current one.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		[NonSerialized] GameObject selected;

		/// <summary>The first enabled event system; setting it moves an enabled one to the front.</summary>
		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
			set
			{
				if (systems.Remove(value))
					systems.Insert(0, value);
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return selected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			this.selected = selected;
		}

		void OnEnable()
		{
			systems.Add(this);
		}

		void OnDisable()
		{
			systems.Remove(this);
		}

		/// <summary>Forgets every event system; called from Engine.Reset.</summary>
		internal static void ResetState()
		{
			systems.Clear();
		}
	}
}
