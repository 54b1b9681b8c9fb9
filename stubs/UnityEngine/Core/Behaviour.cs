// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				if (gameObject != null && gameObject.activeInHierarchy && !gameObject.isAsset)
					Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
	}
}
