// Stand-in for UnityEngine.UI.Toggle: an on/off control; a click flips it, turning it on turns its group's others off, and
// each change runs onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool _isOn;
		[SerializeField]
		private ToggleGroup _group;
		[SerializeField]
		private ToggleEvent _onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				if (value && _group != null && isActiveAndEnabled)
					_group.TurnOthersOff(this);
				_onValueChanged.Invoke(value);
			}
		}

		public ToggleEvent onValueChanged => _onValueChanged;

		public ToggleGroup group => _group;

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_group != null)
			{
				_group.toggles.Add(this);
				if (_isOn)
					_group.TurnOthersOff(this);
			}
		}

		protected override void OnDisable()
		{
			_group?.toggles.Remove(this);
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
				return;
			if (_isOn && _group != null && !_group.allowSwitchOff)
				return;
			isOn = !_isOn;
		}
	}
}
