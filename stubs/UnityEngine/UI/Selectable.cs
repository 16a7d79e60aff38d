// Stand-in for Unity's UnityEngine.UI.Selectable, Button, Toggle and Slider: values kept, nothing drawn; a click is the host calling the handler by name.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Base class of the UI controls; keeps whether the control takes input.
	/// </summary>
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	/// <summary>
	/// A push button; its click handler is called by name, so it keeps no listeners.
	/// </summary>
	public class Button : Selectable
	{
	}

	/// <summary>
	/// An on/off switch. Unity's setter also calls its onValueChanged listeners; src adds none, so it only keeps the value.
	/// </summary>
	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { m_IsOn = value; }
		}
	}

	/// <summary>
	/// A slider; the value is kept as set (the scene's range is unknown here, so it is not clamped).
	/// </summary>
	public class Slider : Selectable
	{
		[SerializeField] float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
	}
}
