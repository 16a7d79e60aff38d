// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A component that can be switched on and off; MonoBehaviours hear of it through OnEnable and OnDisable.
	/// </summary>
	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (owner != null && owner.isLive && awoken)
					Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && owner != null && owner.activeInHierarchy; }
		}
	}
}
