/*
 * Runs the popup where a new player picks one of two avatars and types or accepts a generated
 * name, then saves or skips. A name is needed only when the game manager's player metadata has no
 * name; otherwise the stored name is shown and saving is allowed at once. Saving, and skipping
 * when a name is needed, sends UserName to the server, and the reply decides what follows. A
 * connection failure returns to editing and a rejected name shows an error. A valid reply stores
 * the name and spins, then sets the chosen avatar, or after a skip only records tutorial progress
 * and closes. UserName and SelectedAvatarId carry the choice across these calls.
 */
using UnityEngine;
using MideRel;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Framework.Views;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// Controls the popup where the player picks a pirate avatar and enters a name.
    /// </summary>
    public class AvatarEnterNamePopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Consts

        /// <summary>
        /// Names shorter than this keep the save button disabled; for example "Al" (2 characters)
        /// fails and "Ali" (3) passes.
        /// </summary>
        private const int MIN_NAME_LENGTH = 3;
        /// <summary>
        /// Fallback used by GetRandomPirateName when the login response carries no generated name.
        /// </summary>
        private const string DEFAULT_USER_NAME = "Herpa Derp";

        #endregion // Consts

        #region Fields

        /// <summary>
        /// Set once in Initialize: true when the player has no stored name. It turns skip from a
        /// plain close into a server call and limits local name writes to that case.
        /// </summary>
        private bool _isNameSelectionRequired;
        /// <summary>
        /// Reported to the tutorial manager; set only when saving a required name whose typed text
        /// equals the generated name.
        /// </summary>
        private bool _savedDefaultName;
        /// <summary>
        /// Set by skip; it makes a valid server reply close without setting the avatar and is
        /// reported to the tutorial manager.
        /// </summary>
        private bool _isNameSelectionSkiped;
        #endregion // Fields

        #region Properties

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public AvatarEnterNamePopupView View { get; set; }

        [Inject]
        public IPirateAvatarsInventory PirateAvatarsInventory { get; set; }

        #region Temporary Properties until play or skip

        /// <summary>
        /// Avatar id chosen by the left or right button, applied only after a valid reply to a
        /// save.
        /// </summary>
        private string SelectedAvatarId { get; set; }

        /// <summary>
        /// Name sent to the server; it follows the input field, or holds the generated name while
        /// the field is empty.
        /// </summary>
        private string UserName { get; set; }

        #endregion // Temporary Properties until play or skip

        #endregion // Properties

        #region IMediator implementation

        protected override void Initialize()
        {
            base.Initialize();

            SubscribeOnViewEvnets();

            // Save starts disabled and the avatar buttons non-interactable, and the left avatar is
            // preselected so SelectedAvatarId has a value before any click.
            View.SetSaveButton(false);
            SetupSelectPirateAvatarButtons();
            View.SelectAvatarButtons.SetInteractable(false);
            OnLeftPirateButtonClick(View.LeftPirateAvatarId);

            // A null or empty stored name means the player must choose one, with the generated
            // name offered as placeholder; otherwise the stored name is shown and save is enabled.
            _isNameSelectionRequired = string.IsNullOrEmpty(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name);
            if (_isNameSelectionRequired)
            {
                UpdateUserNameToRandom();
                View.ShowEnterUserNameContainer();
            }
            else
            {
                SetValidUserName(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name);
                View.SetSaveButton(true);
            }
        }

        protected override void Remove()
        {
            base.Remove();
            UnsubscribeFromViewEvents();
        }

        #endregion // IMediator impl

        #region Events

        private void SubscribeOnViewEvnets()
        {
            View.EnterPirateName.OnInputFieldFocusChanged -= OnInputPirateNameFieldFocusChanged;
            View.EnterPirateName.OnInputFieldFocusChanged += OnInputPirateNameFieldFocusChanged;

            View.EnterPirateName.OnNameChanged -= OnPirateNameChanged;
            View.EnterPirateName.OnNameChanged += OnPirateNameChanged;

            View.SelectAvatarButtons.LeftPirateButtonClick -= OnLeftPirateButtonClick;
            View.SelectAvatarButtons.LeftPirateButtonClick += OnLeftPirateButtonClick;

            View.SelectAvatarButtons.RightPirateButtonClick -= OnRightPirateButtonClick;
            View.SelectAvatarButtons.RightPirateButtonClick += OnRightPirateButtonClick;

            View.SkipButtonClick -= OnSkipButtonClick;
            View.SkipButtonClick += OnSkipButtonClick;

            View.SaveButtonClick -= OnSaveButtonClick;
            View.SaveButtonClick += OnSaveButtonClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.EnterPirateName.OnNameChanged -= OnPirateNameChanged;
            View.EnterPirateName.OnInputFieldFocusChanged -= OnInputPirateNameFieldFocusChanged;
            
            View.SelectAvatarButtons.LeftPirateButtonClick -= OnLeftPirateButtonClick;
            View.SelectAvatarButtons.RightPirateButtonClick -= OnRightPirateButtonClick;
            
            View.SkipButtonClick -= OnSkipButtonClick;
            View.SaveButtonClick -= OnSaveButtonClick;
        }

        /// <summary>
        /// The length check reads UserName, not the field text. Leaving an empty field restores the
        /// generated name and enables save, since that name will be sent. For example, typing "Al"
        /// and leaving gives noName false and minLengthOk false, so save stays off.
        /// </summary>
        private void OnInputPirateNameFieldFocusChanged(bool isFocused)
        {
            bool minLengthOk = IsMinNameLengthOk();
            if (isFocused)
            {
                View.ShowKeyboard();
                View.SetSaveButton(minLengthOk);
            }
            else
            {
                View.HideKeyboard();
                bool noName = string.IsNullOrEmpty(View.NameInputFieldText);
                if (noName)
                {
                    UpdateUserNameToRandom();
                }
                bool isSaveEnabled = noName || minLengthOk;
                View.SetSaveButton(isSaveEnabled);
            }
        }

        /// <summary>
        /// Puts the generated name into UserName and the placeholder, then clears the field so the
        /// placeholder shows while the name to send is still the generated one.
        /// </summary>
        private void UpdateUserNameToRandom()
        {
            string userName = GetRandomPirateName();
            UpdateUserName(userName);
            View.SetRandomNameAsPlaceholder(userName);
            View.SetName(string.Empty);
        }
        
        private void SetValidUserName(string validName)
        {
            UpdateUserName(validName);
            View.ShowValidUserNameContainer(validName);
        }

        private void OnPirateNameChanged(string newPirateName)
        {
            // An emptied field falls back to the generated name without changing the save button
            // state.
            if (string.IsNullOrEmpty(newPirateName))
            {
                UpdateUserNameToRandom();
            }
            else
            {
                // Save follows the length rule, and the name is written back to the field through
                // SetName.
                bool minLengthOk = newPirateName.Length >= MIN_NAME_LENGTH;
                View.SetSaveButton(minLengthOk);

                UpdateUserName(newPirateName);
                View.SetName(UserName);
            }
        }

        private void OnLeftPirateButtonClick(string avatarId)
        {
            SelectedAvatarId = avatarId;
            View.SelectAvatarButtons.SelectLeftButton();
            View.SelectAvatarButtons.UnselectRightButton();
        }

        private void OnRightPirateButtonClick(string avatarId)
        {
            SelectedAvatarId = avatarId;
            View.SelectAvatarButtons.SelectRightButton();
            View.SelectAvatarButtons.UnselectLeftButton();
        }

        private void OnSkipButtonClick()
        {
            // Save is disabled and the keyboard hidden before any reply can arrive.
            _isNameSelectionSkiped = true;
            View.SetSaveButton(false);
            View.HideKeyboard();

            // When a name is required, this sends the login response name, or the generated name
            // if that is empty, and waits for the reply. Otherwise nothing goes to the server:
            // progress is recorded and the popup closes.
            if (_isNameSelectionRequired)
            {
                string playerName = LoginResponseContainer.LoginResponse.PlayerMetaData.Name;
                UserName = string.IsNullOrEmpty(playerName) ? GetRandomPirateName() : playerName;

                View.SetName(UserName);
                View.SwitchToWaitForResponseState();

                SendPlayerInfoToServer((EnterNameResponse response) => { ProcceedEnterNameResponse(response); });
            }
            else
            {
                UpdateTutorialData();
                CloseView(View);
            }
        }
        
        private void OnSaveButtonClick()
        {
            View.SetSaveButton(false);
            View.HideKeyboard();

            // GetRandomPirateName returns the same value on every call, so this detects a player
            // who typed the suggested name back exactly.
            if (_isNameSelectionRequired && View.NameInputFieldText.Equals(GetRandomPirateName()))
            {
                _savedDefaultName = true;
            }

            // SaveFullPlayerInfo only writes log entries; the actual change is the
            // ChangePlayerName request sent next.
            SaveFullPlayerInfo();
            View.SwitchToWaitForResponseState();
            SendPlayerInfoToServer((EnterNameResponse response) => { ProcceedEnterNameResponse(response); });
        }

        private void UpdateTutorialData()
        {
            // The entered and skipped flags are always opposite, and the done flag is stored under
            // the login response key.
            TutorialManager.Instance.OnEnterName(isEnterred: !_isNameSelectionSkiped, isSkipped: _isNameSelectionSkiped, savedDefaultName: _savedDefaultName);
            SaveManager.SetIsEnterNameTutorialDone(LoginResponseContainer.LoginResponse.Key, true);
        }
        
        private void ProcceedEnterNameResponse(EnterNameResponse response)
        {
            // A connection failure only leaves the wait state and keeps the name for another try.
            if (response.IsConnectionFailure)
            {
                View.ReturnFromWaitForResponseState();
            }
            else if (!response.IsValid)
            {
                // A rejected name shows the mapped error, schedules HideErrorMessage after a 3.0
                // delay, restores the field to UserName and re-enables save.
                View.DisplayErrorMessage(GetErrorMessage(response.ErrorCode));
                this.Invoke(HideErrorMessage, 3.0f);
                View.SetName(UserName);
                View.ReturnFromWaitForResponseState();
                View.SetSaveButton(true); //renable the button
            }
            else
            {
                // Local name copies change only when a name was required; otherwise the reply
                // still updates spins and the saved names below.
                if (_isNameSelectionRequired)
                {
                    LoginResponseContainer.LoginResponse.PlayerMetaData.Name = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name = UserName;
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdatePlayerName( UserName );
                }
                // Use the Spins value provided by the player state.
                JellySingletonHolder<GameManager, GameManager>.Instance.Spins = response.PlayerState.Spins;
                JellySingletonHolder<SpinBar, SpinBar>.Instance.ShowNextSpinTimer( response.PlayerState.Spins );

                // The regular user name is stored only for players not connected to Facebook,
                // while the last player name is stored for everyone.
                if (!LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
                {
                    SaveManager.RegularUserName = UserName;
                }

                SaveManager.LastPlayerName = UserName;

                // After a save the chosen avatar is applied before closing; after a skip the
                // avatar choice is dropped and the popup closes at once.
                if (!_isNameSelectionSkiped)
                {
                    SetPlayerPirateAvatar();
                }
                else
                {
                    UpdateTutorialData();
                    CloseView(View);
                }
            }
        }
        
        private void SetPlayerPirateAvatar()
        {            
            View.SwitchToWaitForResponseState();

            // The close runs in the callback whatever the result value, so progress is recorded
            // and the popup closes even when the avatar call does not succeed.
            PirateAvatarsInventory.SetCurrentPlayerAvatar(SelectedAvatarId, true, true, true,
                (PirateAvatarsInventoryCallResultType result) =>
                {
                    UpdateTutorialData();
                    CloseView(View);
                }
            );
        }

        private string GetErrorMessage(ErrorCodeType errorCode)
        {
            switch (errorCode)
            {
                case ErrorCodeType.InvalidRequest:
                    {
                        return PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                    }
                case ErrorCodeType.NameAlreadyInUse:
                    {
                        return PirateKingStrings.ChangeName.NameAlreadyExists;
                    }
                case ErrorCodeType.NameContainsSwearWord:
                    {
                        return PirateKingStrings.ChangeName.SwearFilter;
                    }
                default:
                    {
                        // Unknown codes reuse the InvalidRequest message; the recursion ends after
                        // one step because InvalidRequest has its own case.
                        return GetErrorMessage(ErrorCodeType.InvalidRequest);
                    }
            }
        }
        
        #endregion // Events

        #region Methods

        private void HideErrorMessage()
        {
            // Called by the delayed Invoke set up when the server rejects a name.
            View.HideErrorMessage(_isNameSelectionRequired);
        }

        #region Network Calls

        private void SendPlayerInfoToServer(System.Action<EnterNameResponse> callback)
        {
            // Sends UserName as it is at call time, with a fixed argument of 1; the callback
            // receives the server reply.
            CkmClient.ChangePlayerName(UserName, 1, callback);
        }
        #endregion // Network Calls

        private void SaveFullPlayerInfo()
        {
            Debugger.Log("Sending request to set player name as: " + UserName, Debugger.LogLevelType.Log);
            string logEntry = string.Format("Sending new player info to server: Name:    \"{0}\",    Avatar: {1}", UserName, SelectedAvatarId);
            JellyServiceLocator.TraceLogManager.WriteEntry( logEntry, "Main" );
        }
        
        private void SetupSelectPirateAvatarButtons()
        {
            // Each avatar's icons load asynchronously and its button is filled in whenever that
            // callback runs; the call result is not checked.
            PirateAvatar leftAvatar = PirateAvatarsInventory[View.LeftPirateAvatarId];
            leftAvatar.GetIconsVisualDataAsync((PirateAvatarsInventoryCallResultType callResult, PirateAvatarIconsVisualData icons) =>
                                            {
                                                View.SelectAvatarButtons.SetupLeftButton(View.LeftPirateAvatarId, icons.PirateInBucketSprite);
                                            });
            
            PirateAvatar rightAvatar = PirateAvatarsInventory[View.RightPirateAvatarId];
            rightAvatar.GetIconsVisualDataAsync((PirateAvatarsInventoryCallResultType callResult, PirateAvatarIconsVisualData icons) =>
                                            {
                                                View.SelectAvatarButtons.SetupRightButton(View.RightPirateAvatarId, icons.PirateInBucketSprite);
                                            });
        }
    
        private string GetRandomPirateName()
        {
            // Not random: it returns the login response's generated name, the default constant
            // when that is empty, or the first 10 characters when it is longer. For example, a
            // 14-character generated name comes back as its first 10 characters.
            string randomName = LoginResponseContainer.LoginResponse.GeneratedName;
            if (string.IsNullOrEmpty(randomName))
            {
                randomName = DEFAULT_USER_NAME;
            }
            else if (randomName.Length > 10)
            {
                randomName = randomName.Substring(0, 10);
            }
            return randomName;
        }

        private bool IsMinNameLengthOk()
        {
            // An unset UserName counts as too short.
            return !string.IsNullOrEmpty(UserName) && UserName.Length >= MIN_NAME_LENGTH;
        }

        private void UpdateUserName(string newUserName)
        {            
            // Every name change passes through here and is also written to the Unity console.
            UserName = newUserName;
            UnityEngine.Debug.Log("USER NAME: " + UserName);
        }
        #endregion // Methods
    }
}
