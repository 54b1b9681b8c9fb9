/*
 * Runs the first-time name and avatar popup. Show activates it and wires listeners through
 * Intialize, locks input to GUI only, plays an avatar roulette, and later opens the keyboard. Name
 * edits come from EnterPirateName into UpdateName, which keeps _newPlayersName and the save button
 * in step; an empty name falls back to the server-generated name. Save or Skip set _isSendingName,
 * disable saving and call ChangePlayerName. OnFinishedNameChange then either shows an error and
 * restores the generated name, or writes the name and avatar into the player data, unlocks input,
 * hides the popup and informs the tutorial.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Input;
using UnityEngine;
using Color = UnityEngine.Color;

public class EnterPirateNamePopup : MonoBehaviour
{
    /// <summary>
    /// Avatar 0 stands for the Facebook picture; without a Facebook login, cycling starts at 1.
    /// </summary>
    public const byte FB_AVATAR_ID = 0;
    public const byte FIRST_NON_FB_AVATAR_ID = 1;

    /// <summary>
    /// Names shorter than this keep the save button disabled: 'ab' disables it, while 'abc' enables
    /// it.
    /// </summary>
    private const int MIN_NAME_LENGTH = 3;
    private float _avatarSwitchAnimationLength = 2f;
    /// <summary>
    /// The roulette tween runs from 0 to this value, and each whole-number step advances the avatar
    /// once, giving about 40 switches over the animation length.
    /// </summary>
    private float _numberOfAvatarSwitches = 40f;
    private Easing.EaseType _avatarRotationEase = Easing.EaseType.EaseOutQuad;
    public PlayerAvatar Avatar;
    [SerializeField]
    private EnterPirateName _enterPirateName;
    [SerializeField]
    private UnityEngine.UI.Text _errorTxtBox;
    [SerializeField]
    private GUIFader _fader;
    [SerializeField]
    private Color _errorTxtColor;
    private Color _errorTxtNormalColor;
    public GameObject SaveBtn;
    public GameObject DisabledSaveBtn;
    public Vector2 ErrorTextSize = new Vector2(0.5f, 0.5f);
    public float AfterSkipDelay = 1.5f;
    private ValueToTween _avatarRotatorValueTo;
    private byte _currentAvatar;
    private bool _isSendingName;
    private string _newPlayersName;
    private int _prevAvatarAniValue;
    private bool _changedDefaultAvatar;
    private bool _skippedName;
    private string _randomName;
    private Vector2 _initialNameRulesSize;
    private bool _savedDefaultName;
    private InputLockObject _inputLock;
    
    /// <summary>
    /// Runs inside Show, before anything uses the tween or the name listeners; Random.Range with
    /// ints excludes 17, so the starting avatar is 0 to 16.
    /// </summary>
    private void Intialize()
    {
        _avatarRotatorValueTo = Avatar.gameObject.AddComponent<ValueToTween>();
        _avatarRotatorValueTo.OnValueChanged += OnAvatarAniValueChange;
        _avatarRotatorValueTo.OnTweenComplete += SetFBAvatarIfNeeded;

        _enterPirateName.OnInputFieldFocusChanged += EnterPirateNameOnInputFieldFocusChanged;
        _enterPirateName.OnNameChanged += EnterPirateNameOnNameChanged;
        
        _currentAvatar = (byte) UnityEngine.Random.Range(0, 17);
        _errorTxtBox.text = PirateKingStrings.ChangeName.NameRules;
        _errorTxtNormalColor = _errorTxtBox.color;


        DisableSaveBtn();
    }

    private void EnterPirateNameOnInputFieldFocusChanged(bool isFocused)
    {
        // While the field has focus, only the length rule decides the save button.
        if (isFocused)
        {
            if (IsMinNameLengthReached())
            {
                EnableSaveBtn();
            }
            else
            {
                DisableSaveBtn();
            }

            return;
        }

        // On losing focus an empty field also counts as valid: it is refilled with the generated
        // name and saving is allowed.
        var isEmpty = _enterPirateName.Text.IsNullOrEmpty();
        var isValid = isEmpty || IsMinNameLengthReached();

        if (isValid)
        {
            if (isEmpty)
            {
                _newPlayersName = GetRandomName();
                UpdateName(_newPlayersName);
            }
            
            EnableSaveBtn();
        }
        else
        {
            DisableSaveBtn();
        }
    }

    private bool IsMinNameLengthReached()
    {
        return _enterPirateName.Text.Length >= MIN_NAME_LENGTH;
    }
    
    private void EnterPirateNameOnNameChanged(string newName)
    {
        UpdateName(newName);
        // Reuses the focused-case logic to re-evaluate the save button after each edit.
        EnterPirateNameOnInputFieldFocusChanged(true);
    }

    private byte FirstAvatarId
    {
        get
        {
            if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                return FB_AVATAR_ID;
            }
            else
            {
                return FIRST_NON_FB_AVATAR_ID;
            }
        }
    }

    /// <summary>
    /// Runs when the roulette tween ends, so players logged in to Facebook end on their Facebook
    /// picture whatever the roulette showed.
    /// </summary>
    private void SetFBAvatarIfNeeded()
    {
        if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            _currentAvatar = FB_AVATAR_ID;
            UpdateAvatar();
        }
    }

    private void OnAvatarAniValueChange(float currentvalue)
    {
        // Rounding turns the eased float into whole steps; since _prevAvatarAniValue starts at 0
        // like the tween, the first switch comes once the value rounds to 1.
        var tmpCurrentValue = (int) Mathf.Round(currentvalue);
        if (tmpCurrentValue != _prevAvatarAniValue)
        {
            _prevAvatarAniValue = tmpCurrentValue;
            ChangeToNextAvatar();
        }
    }

    private void PlayAvatarAni()
    {
        // The ease-out makes switches come quickly at first and slow down toward the end of the 2
        // seconds.
        _avatarRotatorValueTo.Play(0, _numberOfAvatarSwitches, _avatarSwitchAnimationLength, _avatarRotationEase);
    }

    public void EnableSaveBtn()
    {
        SaveBtn.SetActive(true);
        DisabledSaveBtn.SetActive(false);
    }

    public void DisableSaveBtn()
    {
        SaveBtn.SetActive(false);
        DisabledSaveBtn.SetActive(true);
    }

    private void UpdatePirateName()
    {
        _enterPirateName.SetText((_newPlayersName));
    }

    /// <summary>
    /// Manual browsing marks the avatar as changed, and this flag is reported to the tutorial after
    /// a successful save.
    /// </summary>
    public void ShowNextAvatar()
    {
        _changedDefaultAvatar = true;
        ChangeToNextAvatar();
    }

    private void ChangeToNextAvatar()
    {
        _currentAvatar++;
        // Wraps after index 18 back to FirstAvatarId: 18 goes to 1 without Facebook, or to 0 with
        // it.
        if (_currentAvatar > 18)
        {
            _currentAvatar = FirstAvatarId;
        }

        UpdateAvatar();
    }

    public void ShowPrevAvatar()
    {
        _changedDefaultAvatar = true;
        if (_currentAvatar <= FirstAvatarId)
        {
            _currentAvatar = 18;
        }
        else
        {
            _currentAvatar--;
        }

        UpdateAvatar();
    }

    private void UpdateAvatar()
    {
        // The Facebook avatar needs the player's Facebook id to load; every other index is set by
        // number alone.
        if (_currentAvatar == FB_AVATAR_ID && JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            Avatar.SetAvatar(FB_AVATAR_ID, JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.FBID);
        }
        else
        {
            Avatar.SetAvatar(_currentAvatar);
        }
    }

    public void SaveButtonClicked()
    {
        // Saving the unchanged generated name is handled as a skip, but _savedDefaultName is set
        // so it is not counted as a skipped name.
        if (_enterPirateName.Text.Equals(GetRandomName()))
        {
            _savedDefaultName = true;
            SkipButtonClicked();
            return;
        }

        // Blocks repeated sends while a request is in flight; the flag is cleared only in
        // OnFinishedNameChange.
        if (_isSendingName)
        {
            return;
        }

        _enterPirateName.CloseKeyboard();
        _newPlayersName = _enterPirateName.Text;

        _isSendingName = true;
        DisableSaveBtn();

        Debugger.Log("Sending request to set player name as: " + _enterPirateName.Text);
        SendNameToServer();
    }

    public void SkipButtonClicked()
    {
        if (_isSendingName)
        {
            return;
        }

        _enterPirateName.CloseKeyboard();

        // A default-name save also reaches this point and must not be reported as a skip.
        if (!_savedDefaultName)
        {
            _skippedName = true;
        }

        _isSendingName = true;
        DisableSaveBtn();

        // The generated name is shown in the field first, and the request is sent only after
        // AfterSkipDelay seconds.
        _newPlayersName = GetRandomName();
        _enterPirateName.SetText((_newPlayersName));
        Debugger.Log("Sending request to skip player name as: " + GetRandomName());
        this.Invoke(SendNameToServer, AfterSkipDelay);
    }

    private void SendNameToServer()
    {
        JellyServiceLocator.TraceLogManager.WriteEntry(
            string.Format("Sending new player info to server: Name:    \"{0}\",    Avatar: {1}", _newPlayersName,
                _currentAvatar), "Main");
        JellyServiceLocator.CkmClient.ChangePlayerName(_newPlayersName, _currentAvatar, OnFinishedNameChange);
    }

    private void OnFinishedNameChange(EnterNameResponse enterNameResponse)
    {
        // On a connection failure only the sending flag is cleared; the save button stays disabled
        // until the name or the focus changes again.
        if (enterNameResponse.IsConnectionFailure)
        {
            _isSendingName = false;
            return;
        }

        // A name the server rejects shows the matching error, then the field is cleared and
        // refilled with the generated name.
        if (!enterNameResponse.IsValid)
        {
            ShowErrorMessage(enterNameResponse.ErrorCode);
            _newPlayersName = GetRandomName();
            _enterPirateName.ResetName();
            UpdatePirateName();
            _isSendingName = false;
            return;
        }

        SimplePlayer metadata = LoginResponseContainer.LoginResponse.PlayerMetaData;

        string newName = _newPlayersName;
        JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Name = newName;
        metadata.Name = newName;

        // The chained assignment writes the same avatar index into the login response, the GUI
        // manager's saved index and the game manager's player data.
        LoginResponseContainer.LoginResponse.PlayerMetaData.Avatar =
            JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex =
                JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Avatar = _currentAvatar;
        JellySingletonHolder<GameManager, GameManager>.Instance.Spins = enterNameResponse.PlayerState.Spins;
        JellySingletonHolder<SpinBar, SpinBar>.Instance.ShowNextSpinTimer(enterNameResponse.PlayerState.Spins);

        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdatePlayerName(_newPlayersName);
        
        _fader.Hide();
        _isSendingName = false;

        // The popup is deactivated and the input lock taken in Show is released before the
        // tutorial is told how the name was chosen.
        gameObject.SetActive(false);
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        TutorialManager.Instance.OnEnterName(_changedDefaultAvatar, _skippedName, _savedDefaultName);

        _enterPirateName.CloseKeyboard();

        // The regular user name is stored only for players not connected to Facebook; the last
        // player name is stored for everyone.
        if (!LoginResponseContainer.LoginResponse.IsConnectedToFacebook)
        {
            SaveManager.RegularUserName = _newPlayersName;
        }

        SaveManager.LastPlayerName = _newPlayersName;
    }

    private void ShowErrorMessage(ErrorCodeType errorCode)
    {
        string errorMessage;
        // Unknown codes fall back to the generic update-problem message, the same one used for
        // InvalidRequest.
        switch (errorCode)
        {
            case ErrorCodeType.InvalidRequest:
                errorMessage = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                break;
            case ErrorCodeType.NameAlreadyInUse:
                errorMessage = PirateKingStrings.ChangeName.NameAlreadyExists;
                break;
            case ErrorCodeType.NameContainsSwearWord:
                errorMessage = PirateKingStrings.ChangeName.SwearFilter;
                break;
            default:
                errorMessage = PirateKingStrings.ChangeName.ProblemWithUpdatingName;
                break;
        }
        _errorTxtBox.color = _errorTxtColor;
        _errorTxtBox.text = errorMessage;
        // The error replaces the name-rules text for 3 seconds, after which HideError restores
        // both the text and its colour.
        this.Invoke(HideError, 3);
    }

    private void HideError()
    {
        _errorTxtBox.text = PirateKingStrings.ChangeName.NameRules;
        _errorTxtBox.color = _errorTxtNormalColor;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Intialize();
        
        // Restricts input to GUI only until OnFinishedNameChange releases the lock after a
        // successful save.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, name, "Show enter name"));
        
        _fader.Show();
        
        UpdateAvatar();

        _newPlayersName = GetRandomName();
        // Shows the generated name as a placeholder, so an empty field still suggests a name.
        _enterPirateName.SetPlaceholderText(_newPlayersName);

        this.Invoke(PlayAvatarAni, 1);
        // The roulette starts after 1 second; the keyboard opens after a delay taken from the
        // server's login variables.
        this.Invoke(ShowKeyboard, LoginResponseContainer.LoginResponse.Variables.delay_before_enter_name);
    }

    private void ShowKeyboard()
    {
        _enterPirateName.ShowKeyboard();
    }

    private void UpdateName(string newName)
    {
        // Clearing the field allows saving, because the generated name shown in the placeholder is
        // used instead.
        if (newName.Length == 0)
        {
            _newPlayersName = GetRandomName();
            _enterPirateName.SetPlaceholderText(_newPlayersName);
            EnableSaveBtn();
            _enterPirateName.SetText(string.Empty);
        }
        else
        {
            if (newName.Length >= MIN_NAME_LENGTH)
            {
                EnableSaveBtn();
            }
            else
            {
                DisableSaveBtn();
            }
            

            _newPlayersName = newName;
            _enterPirateName.SetText((_newPlayersName));
        }
    }

    private string GetRandomName()
    {
        // Computed once and cached, so Save compares the field against the same value every time.
        // Names over 10 characters are cut, so 'CaptainBlackbeard' becomes 'CaptainBla'; a missing
        // name uses a fixed fallback.
        if (string.IsNullOrEmpty(_randomName))
        {
            _randomName = LoginResponseContainer.LoginResponse.GeneratedName;
            if (string.IsNullOrEmpty(_randomName))
            {
                _randomName = "Herpa Derp";
            }
            else
            {
                if (_randomName.Length > 10)
                {
                    _randomName = _randomName.Substring(0, 10);
                }
            }
        }

        return _randomName;
    }
}
