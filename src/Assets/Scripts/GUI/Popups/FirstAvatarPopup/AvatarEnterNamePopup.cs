/*
 * Handles the first-time pirate-name step. Responses from the name-change and avatar-update calls
 * arrive in OnFinishedNameChange and OnPlayerAvatarSet. These handlers show an error, store the
 * accepted name or finish the step. The IsSendingData property ties a request-in-flight flag to
 * whether both buttons can be pressed. Finishing goes through InnerClose, which reports the result
 * to the tutorial, marks the enter-name tutorial done for the logged-in key, and destroys the
 * popup through the base Close.
 */
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    public class AvatarEnterNamePopup : Base.AbstractPopup
    {
        private const int MIN_NAME_LENGTH = 3;
        private const string DEFAULT_USER_NAME = "Herpa Derp";
        [SerializeField]
        private EnterPirateName _enterPirateName;

        [SerializeField]
        private FirstAvatarButtonController _firstAvatarButtonController;

        [SerializeField]
        private Text _errorTxtBox;

        [SerializeField]
        private UnityEngine.UI.Button _saveBtn;

        [SerializeField]
        private UnityEngine.UI.Button _skipBtn;

        [SerializeField]
        private GameObject _disabledSaveBtn;

        [SerializeField]
        private TMPro.TextMeshProUGUI _validNameText;

        [SerializeField]
        private GameObject _showCurrentUserNameContainer;

        [SerializeField]
        private GameObject _enterUserNameContainer;

        [SerializeField]
        [Tooltip("The color of the error message to display when invalid name has been entered")]
        private Color _errorMessageColor;

        private bool _savedDefaultName;
        private bool _isSkipped;

        private string _newPlayersName;
        private string _randomName;
        private bool _isSendingData;
        private Color _initialErrorTxtColor;
        private bool _isNameSelectionRequired;
        [SerializeField]
        private string _leftAvatarId = "1_common_pirate_avatar";
        [SerializeField]
        private string _rightAvatarId = "2_common_pirate_avatar";

        /// <summary>
        /// The setter mirrors the flag onto both buttons: true disables Save and Skip while a
        /// request is pending.
        /// </summary>
        private bool IsSendingData
        {
            get
            {
                return _isSendingData;
            }
            set
            {
                _isSendingData = value;
                _saveBtn.interactable = !_isSendingData;
                _skipBtn.interactable = !_isSendingData;
            }
        }
        
        public override void Show(object data)
        {
        }

        private void OnPlayerAvatarSet(PirateAvatarsInventoryCallResultType resultType)
        {
            IsSendingData = false;
            // Only a server error closes the popup here; Ok leaves it open, and any other result
            // value is ignored.
            switch (resultType)
            {
                case PirateAvatarsInventoryCallResultType.Ok:
                    break;

                case PirateAvatarsInventoryCallResultType.ErrorUpdatingPlayerAvatarOnServer:
                    InnerClose();
                    break;
            }
        }

        private void TraceLogPlayerInfoSending()
        {
        }

        private void OnFinishedNameChange(EnterNameResponse enterNameResponse)
        {
            // A connection failure only re-enables the buttons and leaves the popup open for
            // another try.
            if (enterNameResponse.IsConnectionFailure)
            {
                IsSendingData = false;
                return;
            }

            // A rejected name shows the reason, clears the entry through ResetName and re-enables
            // the buttons.
            if (!enterNameResponse.IsValid)
            {
                ShowErrorMessage(enterNameResponse.ErrorCode);
                _enterPirateName.ResetName();
                IsSendingData = false;
                return;
            }

            // The local copies of the player's name are updated only when a name choice was
            // required; the spin count is refreshed either way.
            if (_isNameSelectionRequired)
            {
                SimplePlayer playerMetaData = LoginResponseContainer.LoginResponse.PlayerMetaData;
                string name = _newPlayersName;

                GameManager.Instance.PlayerMetadata.Name = name;
                playerMetaData.Name = name;

                GUIManager.Instance.UpdatePlayerName(_newPlayersName);
            }

            GameManager.Instance.Spins = enterNameResponse.PlayerState.Spins;
            SpinBar.Instance.ShowNextSpinTimer(enterNameResponse.PlayerState.Spins);

            // RegularUserName is saved only for players not connected to Facebook, while
            // LastPlayerName is saved for everyone.
            if (!LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
            {
                SaveManager.RegularUserName = _newPlayersName;
            }

            SaveManager.LastPlayerName = _newPlayersName;

            // After a skip, the popup closes once the response arrives; otherwise it stays open.
            if (_isSkipped)
            {
                InnerClose();
            }
        }

        private void InnerClose()
        {
            // Passes the not-skipped, skipped and saved-default flags to the tutorial before the
            // popup is destroyed.
            TutorialManager.Instance.OnEnterName(!_isSkipped, _isSkipped, _savedDefaultName);
            SaveManager.SetIsEnterNameTutorialDone(LoginResponseContainer.LoginResponse.Key, true);

            Close();
        }

        private void ShowErrorMessage(ErrorCodeType errorCode)
        {
            _errorTxtBox.gameObject.SetActive(true);

            string errorString;

            // InvalidRequest and any code not listed share the generic update-problem text.
            switch (errorCode)
            {
                case ErrorCodeType.InvalidRequest:
                    errorString = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                    break;
                case ErrorCodeType.NameAlreadyInUse:
                    errorString = PirateKingStrings.ChangeName.NameAlreadyExists;
                    break;
                case ErrorCodeType.NameContainsSwearWord:
                    errorString = PirateKingStrings.ChangeName.SwearFilter;
                    break;
                default:
                    errorString = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                    break;
            }

            _errorTxtBox.text = errorString;
            _errorTxtBox.color = _errorMessageColor;

            // Schedules HideError through the Invoke extension with a delay of 3.
            this.Invoke(HideError, 3);
        }

        private void HideError()
        {
            // When a name is still required, the box stays visible and goes back to the rules text
            // in _initialErrorTxtColor; otherwise it is hidden.
            if (_isNameSelectionRequired)
            {
                _errorTxtBox.text = PirateKingStrings.ChangeName.NameRules;
                _errorTxtBox.color = _initialErrorTxtColor;
            }
            else
            {
                _errorTxtBox.gameObject.SetActive(false);
            }
        }

        public void ButtonGuiSkip()
        {
        }
    }
}
