// Stand-in for UnityEngine.UI.ToggleGroup: at most one of its toggles is on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool _allowSwitchOff;

		internal readonly List<Toggle> toggles = new List<Toggle>();

		internal bool allowSwitchOff => _allowSwitchOff;

		internal void TurnOthersOff(Toggle on)
		{
			foreach (Toggle toggle in toggles.ToArray())
				if (toggle != on)
					toggle.isOn = false;
		}

		public void SetAllTogglesOff()
		{
			foreach (Toggle toggle in toggles.ToArray())
				toggle.isOn = false;
		}
	}
}
