// Stand-in for UnityEngine.UI.Slider: a value kept between its minimum and maximum; each change runs onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float _minValue;
		[SerializeField]
		private float _maxValue = 1f;
		[SerializeField]
		private float _value;
		[SerializeField]
		private SliderEvent _onValueChanged = new SliderEvent();

		public float maxValue
		{
			get { return _maxValue; }
			set
			{
				_maxValue = value;
				this.value = _value;
			}
		}

		public float value
		{
			get { return _value; }
			set
			{
				value = Mathf.Clamp(value, _minValue, _maxValue);
				if (_value == value)
					return;
				_value = value;
				_onValueChanged.Invoke(value);
			}
		}

		public SliderEvent onValueChanged => _onValueChanged;
	}
}
