// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> and UnityAction<T0>: the listeners a scene wires to a UI widget,
// called when the widget's value changes.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A widget's value-changed event, with the listeners the scene gave it.</summary>
	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in listeners.ToArray())
				listener(arg0);
		}
	}
}
