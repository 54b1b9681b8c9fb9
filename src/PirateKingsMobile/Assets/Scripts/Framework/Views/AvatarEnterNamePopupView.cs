/*
 * Runs a popup where a new player picks one of two avatars, enters a pirate name, and then saves
 * or skips. The avatar buttons and the name input are separate components exposed through
 * properties, so a controller can wire their events and read the typed name. This view itself only
 * raises SaveButtonClick and SkipButtonClick. It toggles containers, shows error or rule text, and
 * locks the buttons while a request is pending. The error text doubles as the rules hint, so Awake
 * records its starting color for later restoring.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI.Popups.FirstAvatarPopup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class AvatarEnterNamePopupView : BasePopupView
    {
        #region Event related fields

        public event Action SaveButtonClick;

        public event Action SkipButtonClick;

        #endregion

        #region View configuration fields

        /// <summary>
        /// The avatar ids are serialized with defaults that the scene can override; the view only
        /// hands them out through the properties below.
        /// </summary>
        [SerializeField] private string _leftPirateAvatarId = "1_common_pirate_avatar";

        [SerializeField] private string _rightPirateAvatarId = "2_common_pirate_avatar";

        public string LeftPirateAvatarId
        {
            get { return _leftPirateAvatarId; }
        }

        public string RightPirateAvatarId
        {
            get { return _rightPirateAvatarId; }
        }

        #endregion

        #region Scene element references

        [SerializeField] private FirstAvatarButtonController _selectAvatarButtons;

        public FirstAvatarButtonController SelectAvatarButtons
        {
            get { return _selectAvatarButtons; }
        }

        [SerializeField] private EnterPirateName _enterPirateName;

        public EnterPirateName EnterPirateName
        {
            get { return _enterPirateName; }
        }

        public String NameInputFieldText
        {
            // A null text from the input becomes an empty string, so callers can check its length
            // without a null test.
            get { return _enterPirateName.Text ?? string.Empty; }
        }

        [SerializeField] private Text _errorText;

        [SerializeField] private UnityEngine.UI.Button _saveButton;
        [SerializeField] private UnityEngine.UI.Button _skipButton;
        [SerializeField] private GameObject _disabledSaveButton;
        [SerializeField] private GameObject _showCurrentUserNameContainer;
        [SerializeField] private TextMeshProUGUI _validNameText;
        [SerializeField] private GameObject _enterUserNameContainer;
        [SerializeField] private Color _errorMessageColor;
        /// <summary>
        /// The color the error text had at Awake; HideErrorMessage puts it back when the rules hint
        /// replaces an error.
        /// </summary>
        private Color _initialiErrorColor;

        private void SetValidNewPlayerName(string playerName)
        {
            _validNameText.text = playerName;
        }

        public void ShowValidUserNameContainer(string validUserName)
        {
            SetValidNewPlayerName(validUserName);
            _showCurrentUserNameContainer.SetActive(true);
        }

        public void ShowEnterUserNameContainer()
        {
            _enterUserNameContainer.SetActive(true);
            _errorText.gameObject.SetActive(true);
            _errorText.text = PirateKingStrings.ChangeName.NameRules;
            // The keyboard is opened through Invoke with a delay read from the login response
            // variables, so LoginResponseContainer.LoginResponse must already be set when this
            // runs.
            this.Invoke(ShowKeyboard, LoginResponseContainer.LoginResponse.Variables.delay_before_enter_name);
        }

        #endregion

        #region View management methods

        public void SetRandomNameAsPlaceholder(string randomName)
        {
            _enterPirateName.SetPlaceholderText(randomName);
        }

        public void SetName(String placeholderName)
        {

            _enterPirateName.SetText(placeholderName);
        }

        public void ShowKeyboard()
        {
            _enterPirateName.ShowKeyboard();
        }
        
        public void HideKeyboard()
        {
            _enterPirateName.CloseKeyboard();
        }

        /// <summary>
        /// Two separate objects represent the save button and exactly one is active, so passing
        /// false hides the clickable button and shows _disabledSaveButton.
        /// </summary>
        public void SetSaveButton(bool isEnabled)
        {
            _saveButton.gameObject.SetActive(isEnabled);
            _disabledSaveButton.SetActive(!isEnabled);
        }

        protected override void Awake()
        {
            base.Awake();
            // This is captured before any DisplayErrorMessage call can change the color; otherwise
            // the stored value would be the error color.
            _initialiErrorColor = _errorText.color;
        }

        #endregion

        #region UGUI handlers

        public void SaveButtonClickHandler()
        {
            SaveButtonClick.SafeInvoke();
        }

        public void SkipButtonClickHandler()
        {
            SkipButtonClick.SafeInvoke();
        }

        public void DisplayErrorMessage(string errorMessage)
        {
            _errorText.gameObject.SetActive(true);
            _errorText.text = errorMessage;
            _errorText.color = _errorMessageColor;
        }

        /// <summary>
        /// With isNameSelectionRequired the text stays visible but returns to the rules message in
        /// its original color; otherwise the whole text object is hidden.
        /// </summary>
        public void HideErrorMessage(bool isNameSelectionRequired)
        {
            if (isNameSelectionRequired)
            {
                _errorText.text = PirateKingStrings.ChangeName.NameRules;
                _errorText.color = _initialiErrorColor;
            }
            else
            {
                _errorText.gameObject.SetActive(false);
            }
        }

        #endregion

        #region UGUI element management

        /// <summary>
        /// Locks save, skip and both avatar buttons while a save request is in flight.
        /// ReturnFromWaitForResponseState re-enables both avatar buttons, including one that
        /// selection had made non-interactable.
        /// </summary>
        public void SwitchToWaitForResponseState()
        {
            _saveButton.interactable = false;
            _skipButton.interactable = false;
            SelectAvatarButtons.SetInteractable(false);
        }

        public void ReturnFromWaitForResponseState()
        {
            _saveButton.interactable = true;
            _skipButton.interactable = true;
            SelectAvatarButtons.SetInteractable(true);
        }

        #endregion
    }
}
