// Stand-in for Unity's UnityEngine.UI.Selectable, Button, Toggle and Slider: values kept, nothing drawn; a click is the host
// calling the handler by name, and a changed value calls the listeners the scene wired to it.
using UnityEngine.Events;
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
	/// An on/off switch; a change calls its onValueChanged listeners.
	/// </summary>
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>
	/// A slider; the value is kept as set (the scene's range is unknown here, so it is not clamped), and a change
	/// calls its onValueChanged listeners.
	/// </summary>
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float m_Value;

		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
