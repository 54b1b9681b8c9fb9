/*
 * Popup for finding a player by an 8-character friend code and sending them a friend request.
 * Typed characters are filtered and upper-cased, and the search button is enabled only at full
 * code length. A search sets an animator flag and raises SearchButtonClicked with the code. The
 * result comes back through OnSearchCompleted, which shows a valid player and stores it in
 * _invitedPlayer; SendRequestButtonClickedFromUI then raises an event with that player. The input
 * and the stored player are cleared whenever the view is enabled or the back button is used.
 */
using System;
using System.Text.RegularExpressions;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using PirateKings.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class InsertFriendCodePopupView : BasePopupView
    {
        public event Action<string> SearchButtonClicked;
        public event Action BackButtonClicked;
        public event Action<SimplePlayer> SendRequestButtonClicked;

        /// <summary>
        /// Exact code length that enables searching; see InputFieldTextChange.
        /// </summary>
        private const int CODE_LENGTH = 8;

        /// <summary>
        /// Matches one or more ASCII letters or digits; it is applied to one typed character at a
        /// time.
        /// </summary>
        private const string CODE_REGEX = @"^[a-zA-Z0-9]+$";

        [SerializeField]
        private UnityEngine.UI.Button _searchButton;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private InputField _inputField;

        [Header("Player Details")]
        [SerializeField]
        private Image _playerImage;

        [SerializeField]
        private TextMeshProUGUI _playerName;

        [SerializeField]
        private TextMeshProUGUI _starsAmount;

        [SerializeField]
        private TextMeshProUGUI _islandName;

        [SerializeField]
        private TextMeshProUGUI _errorMessage;

        /// <summary>
        /// Player sprite as set in the scene, restored when going back.
        /// </summary>
        private Sprite _initialProfileSprite;
        private SimplePlayer _invitedPlayer;

        protected override void Start()
        {
            base.Start();

            // Cached before any search result can replace the sprite.
            _initialProfileSprite = _playerImage.sprite;
            
            _inputField.onValidateInput = OnValidateInput;
        }

        /// <summary>
        /// Unity input validator: letters and digits come back upper-cased, so 'a' becomes 'A'.
        /// Anything else, such as '-' or a space, returns '\0', which the InputField treats as
        /// rejecting the character.
        /// </summary>
        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (Regex.IsMatch(addedChar.ToString(), CODE_REGEX))
            {
                return char.ToUpper(addedChar);
            }

            return '\0';
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ClearData();
        }

        public void SearchButtonClickedFromUI()
        {
            // The searching flag is set before the event is raised, so a handler that answers at
            // once through OnSearchCompleted still ends with the flag cleared.
            StartSearch();
            SearchButtonClicked.SafeInvoke(_inputField.text);
        }

        private void StartSearch()
        {
            _animator.SetBool("IsSearching", true);
        }

        private void StopSearch()
        {
            _animator.SetBool("IsSearching", false);
        }

        public void BackButtonClickedFromUI()
        {
            BackButtonClicked.SafeInvoke();

            _animator.SetTrigger("BackClicked");
            // Puts back the placeholder sprite so a previous result's picture is not shown on the
            // next search.
            _playerImage.sprite = _initialProfileSprite;
            
            ClearData();
        }

        private void ClearData()
        {
            _inputField.text = string.Empty;
            _invitedPlayer = null;
        }

        public void SendRequestButtonClickedFromUI()
        {
            SendRequestButtonClicked.SafeInvoke(_invitedPlayer);

            AnalyticsManager.LogFriendRequestSent(_invitedPlayer.SecretKey);
            ReportCloseClicked();
        }

        public void CloseButtonClickedFromUI()
        {
            ReportCloseClicked();
        }

        public void InputFieldTextChange(string text)
        {
            // Search is allowed only at exactly 8 characters; 7 or 9 leave the button disabled.
            _searchButton.interactable = text.Length == CODE_LENGTH;
        }

        public void OnSearchCompleted(SimplePlayer player, bool isPlayerValid, string errorMessage)
        {
            // The error text is overwritten on every result, valid or not.
            _animator.SetBool("IsPlayerFound", isPlayerValid);
            _errorMessage.text = errorMessage;
            
            StopSearch();

            // An invalid result leaves the shown details and any earlier _invitedPlayer as they
            // were.
            if (!isPlayerValid)
            {
                return;
            }
            
            SetPlayerDetails(player);
            _invitedPlayer = player;
        }

        private void SetPlayerDetails(SimplePlayer player)
        {
            SetPlayerImage(player);
            _playerName.text = player.Name;
            _starsAmount.text = player.RankPoints.ToString("N0");
            _islandName.text = JellyServiceLocator.ResourceManager.GetIslandName(player.IslandLevel);
        }

        private void SetPlayerImage(SimplePlayer player)
        {
            // With FBID 0 the pirate avatar sprite is requested; otherwise the Facebook profile
            // image for that id is. Either way the sprite is assigned when the helper's callback
            // runs.
            if (player.FBID == 0)
            {
                ProfileImageHelper.GetPlayerAvatar(player.PirateAvatar, sprite => { _playerImage.sprite = sprite; });
            }
            else
            {
                ProfileImageHelper.GetFacebookProfileImage(player.FBID.ToString(), (sprite,str) => { _playerImage.sprite = sprite; });
            }
        }
    }
}
