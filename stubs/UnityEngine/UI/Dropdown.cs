// Stand-in for Unity's UnityEngine.UI.Dropdown: the option list and chosen index are kept, a change of the index calls the
// listeners the scene wired to it; nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// A drop-down list of text options with the chosen index.
	/// </summary>
	public class Dropdown : Selectable
	{
		/// <summary>One entry of the list.</summary>
		[Serializable]
		public class OptionData
		{
			internal string text;

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;

		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		/// <summary>
		/// The chosen index. As in Unity, setting it while there are no options does nothing, and otherwise it is
		/// clamped to the options.
		/// </summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (m_Options.Count == 0 || m_Value == Math.Max(0, Math.Min(value, m_Options.Count - 1)))
					return;
				m_Value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
				onValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string text in options)
				m_Options.Add(new OptionData(text));
		}

		/// <summary>Removes every option and chooses index 0, as Unity does.</summary>
		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
		}

		/// <summary>Redraws the caption in Unity; nothing is drawn here.</summary>
		public void RefreshShownValue()
		{
		}
	}
}
