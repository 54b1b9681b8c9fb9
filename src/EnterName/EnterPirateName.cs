/*
 * Wraps a Unity InputField used to enter a name: it filters typed characters, switches the
 * placeholder on and off, and draws its own blinking caret. Awake wires the field's callbacks, and
 * each edit raises OnNameChanged and restarts the blink. Update polls focus and raises
 * OnInputFieldFocusChanged only when focus changes. LateUpdate blinks or hides the caret, then
 * shifts it by half the text's width.
 */
using System;
using System.Text.RegularExpressions;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnterPirateName : MonoBehaviour
{
	[SerializeField]
	private float _carretBlinkTime = 0.85f;
	[SerializeField]
	private InputField _inputField;
	[SerializeField]
	private Text _placeholderText;
	[SerializeField]
	private Image _carret;
	
	private float _carretPassedTime;
	private bool _showingCarret;
	private bool _isInputFocused;

	public event Action<bool> OnInputFieldFocusChanged;
	public event Action<string> OnNameChanged;

	public string Text
	{
		get { return _inputField.text; }
	}

	protected void Awake()
	{
		SetupInputField();
	}

	private void SetupInputField()
	{
		// Hides the native text box that mobile keyboards show above the keys; validation is left
		// at None so OnValidateInput is the only filter on typed characters.
		TouchScreenKeyboard.hideInput = true;
		_inputField.keyboardType = TouchScreenKeyboardType.ASCIICapable;
		_inputField.characterValidation = InputField.CharacterValidation.None;
		_inputField.onValueChanged.AddListener(InputFieldOnValueChanged);
		_inputField.onValidateInput += OnValidateInput;
	}

	private char OnValidateInput(string text, int charIndex, char addedChar)
	{
		// Keeps only ASCII letters, digits and whitespace: 'a' passes through unchanged, while '!'
		// is stripped to an empty string and '\0' is returned, which the InputField treats as
		// rejecting the character.
		var processed = Regex.Replace(new string(new[] { addedChar }), @"[^A-Za-z0-9\s]", string.Empty);
		if (processed.Length == 0)
		{
			return '\0';
		}

		return processed[0];
	}

	private void InputFieldOnValueChanged(string text)
	{
		OnNameChanged.SafeInvoke(text);
		var showPlaceholder = string.IsNullOrEmpty(text);
		_placeholderText.enabled = showPlaceholder;
		// Forcing the timer past the blink time makes the BlickCarret call below toggle the caret
		// at once and restart the period from zero.
		_carretPassedTime = float.MaxValue;
		BlickCarret();
	}

	public void ShowKeyboard()
	{
		_inputField.OnPointerClick(new PointerEventData(EventSystem.current));
	}
	
	public void CloseKeyboard()
	{
		_inputField.DeactivateInputField();
	}

	public void ResetName()
	{
		_inputField.text = string.Empty;
	}

	public void SetPlaceholderText(string randomName)
	{
		_placeholderText.text = randomName;
		var color = _placeholderText.color;
		color.a = 0.35f;
		_placeholderText.color = color;
	}

	public void SetText(string newText)
	{
		_inputField.text = newText;
	}

	protected void Update()
	{
		if (_isInputFocused != _inputField.isFocused)
		{
			_isInputFocused = _inputField.isFocused;
			OnInputFieldFocusChanged.SafeInvoke(_isInputFocused);
		}
	}

	protected void LateUpdate()
	{
		if (_inputField.isFocused)
		{
			BlickCarret();
		}
		else
		{
			ShowCarret(false);
		}

		UpdateCarretPosition();
	}

	private void BlickCarret()
	{
		// Time accumulates with unscaled delta time, so a zero time scale does not stop the blink;
		// at 60 fps the 0.85 s period takes about 51 frames.
		if (_carretPassedTime >= _carretBlinkTime)
		{
			_carretPassedTime = 0;
			_showingCarret = !_showingCarret;
			ShowCarret(_showingCarret);
		}
		else
		{
			_carretPassedTime += Time.unscaledDeltaTime;
		}
	}

	private void ShowCarret(bool isShowing)
	{
		_carret.enabled = isShowing;
	}

	private void UpdateCarretPosition()
	{
		// X is this object's pivot.x plus half the text's preferred width: a pivot of 0.5 and text
		// 200 wide give 100.5.
		var originCarretOffset = GetComponent<RectTransform>().pivot.x;
		var offset = _inputField.textComponent.preferredWidth * 0.5f;
		var curentOffset = originCarretOffset + offset;
		_carret.rectTransform.anchoredPosition = new Vector2(curentOffset, _carret.rectTransform.anchoredPosition.y);
	}
}
