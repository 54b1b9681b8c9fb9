// Stand-in for UnityEngine.UI.InputField: a click focuses it; typed characters (StandIn.Pointer.Type, as the touch
// keyboard delivers them) pass onValidateInput and change the text, which runs onValueChanged and shows in textComponent.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public enum CharacterValidation
		{
			None
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		internal static InputField focused;

		[SerializeField]
		private string _text = "";
		[SerializeField]
		private Text _textComponent;
		[SerializeField]
		private OnChangeEvent _onValueChanged = new OnChangeEvent();
		[SerializeField]
		private TouchScreenKeyboardType _keyboardType;
		[SerializeField]
		private CharacterValidation _characterValidation;

		public string text
		{
			get { return _text; }
			set
			{
				value = value ?? "";
				if (_text == value)
					return;
				_text = value;
				if (_textComponent != null)
					_textComponent.text = value;
				_onValueChanged.Invoke(value);
			}
		}

		public Text textComponent => _textComponent;

		public OnChangeEvent onValueChanged => _onValueChanged;

		public OnValidateInput onValidateInput { get; set; }

		public TouchScreenKeyboardType keyboardType
		{
			get { return _keyboardType; }
			set { _keyboardType = value; }
		}

		public CharacterValidation characterValidation
		{
			get { return _characterValidation; }
			set { _characterValidation = value; }
		}

		public bool isFocused => focused == this && isActiveAndEnabled;

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
				focused = this;
		}

		public void DeactivateInputField()
		{
			if (focused == this)
				focused = null;
		}

		internal void Type(string characters)
		{
			string result = _text;
			foreach (char typed in characters)
			{
				char c = onValidateInput != null ? onValidateInput(result, result.Length, typed) : typed;
				if (c != '\0')
					result += c;
			}
			text = result;
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
