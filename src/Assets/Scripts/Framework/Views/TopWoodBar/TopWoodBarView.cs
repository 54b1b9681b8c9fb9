/*
 * Runs the top wood bar, an animated panel that hosts one content view at a time (chosen by
 * TopWoodBarContentType) along with a ribbon button and two toggles. ShowTopBar builds or reuses
 * that content, copies its icon and toggle labels into the bar, then plays the open animation.
 * HideTopBar plays the close animation and deactivates the content but keeps it for reuse. The
 * _isOpen flag makes each call do nothing when the bar is already in the requested state. Input
 * leaves as RibbonClicked and WoodBarButtonClicked, and Awake must build the ribbon sprite table
 * before SetRibbonState is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.TopWoodBar
{
    public class TopWoodBarView : MonoBehaviour
    {
        private const string WOODBAR_OPEN_STATE_NAME = "WoodBarOpen";
        private const string WOODBAR_CLOSE_STATE_NAME = "WoodBarClose";
        private const int WOODBAR_LAYER_INDEX = 0;

        [SerializeField] private Image _woodBarIcon;
        [SerializeField] private Image _ribbonButtonImage;
        /// <summary>
        /// Each entry pairs one ribbon state with its sprite. Add throws on a repeated state, so
        /// every state may appear only once.
        /// </summary>
        [SerializeField] private TopWoodBarRibbonIconSetting[] _ribbonIconSettings;
        [SerializeField] private Transform _contentContainer;

        [SerializeField] private LeaderboardView _leaderboardPrefab;
        [SerializeField] private GiftsView _giftsPrefab;
        [SerializeField] private PremiumStoreView _premiumStorePrefab;
        [SerializeField] private FriendsConnectView _friendsConnectPrefab;

        [SerializeField] private TextMeshProUGUI _leftButtonText;
        [SerializeField] private TextMeshProUGUI _rightButtonText;

        [SerializeField] private Toggle _leftButton;
        [SerializeField] private Toggle _rightButton;

        [SerializeField] private GameObject _loadingIcon;
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _iconArea;
        [SerializeField] private GameObject _buttonsArea;
        [SerializeField] private GameObject _textArea;

        [SerializeField] private ShopTimer _shopTimer;

        public ShopTimer ShopTimer
        {
            get { return _shopTimer; }
        }

        public event Action RibbonClicked;

        /// <summary>
        /// Carries the selected toggle: 0 for the left button, 1 for the right.
        /// </summary>
        public event Action<int> WoodBarButtonClicked;

        private Dictionary<TopWoodBarRibbonState, Sprite> _ribbonStateToSpriteDictionary;

        private LeaderboardView _leaderboard;
        private GiftsView _gifts;
        private PremiumStoreView _premiumStore;
        private FriendsConnectView _friendsConnectView;

        /// <summary>
        /// The view currently hosted, or null for Attack and Steal, which have no content view.
        /// </summary>
        private MonoBehaviour _content;

        private void Awake()
        {
            CreateRibbonStateToSpriteDictionary();
        }

        public IEnumerator HideTopBar()
        {
            // Hiding an already closed bar returns at once without touching the animator.
            if (!_isOpen)
                yield break;

            _animator.SetTrigger(WOODBAR_CLOSE_STATE_NAME);

            // One frame lets the animator enter the close state, so the length read next belongs
            // to that state rather than the open one.
            yield return null;

            float clipLength = _animator.GetCurrentAnimatorStateInfo(WOODBAR_LAYER_INDEX).length;

            yield return new WaitForSeconds(clipLength);
            
            // The content is only deactivated. Its instance stays in its field for CreateContent
            // to reuse.
            if (_content != null)
                _content.gameObject.SetActive(false);
            _isOpen = false;
        }

        /// <summary>
        /// Flips only after the open or close wait has fully elapsed.
        /// </summary>
        private bool _isOpen;

        public IEnumerator ShowTopBar(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            if (_isOpen)
                yield break;

            // Content and bar labels are set before the open trigger, so the bar animates in
            // already filled.
            CreateContent(contentType, showTrigger, data);

            _animator.SetTrigger(WOODBAR_OPEN_STATE_NAME);

            yield return null;
            
            float clipLength = _animator.GetCurrentAnimatorStateInfo(WOODBAR_LAYER_INDEX).length;
            
            yield return new WaitForSeconds(clipLength);

            _isOpen = true;
        }

        public void OnTopWoodBarButtonClick()
        {
            // Reports 1 whenever the left toggle is off, including when SetAllTogglesOff has
            // cleared both.
            WoodBarButtonClicked.SafeInvoke(_leftButton.isOn ? 0 : 1);
        }

        private void CreateContent(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            switch (contentType)
            {
                case TopWoodBarContentType.Leaderboard:
                    // The ?? reuses the instance made on an earlier show, so each prefab is
                    // instantiated at most once here.
                    _leaderboard = _leaderboard ?? Instantiate(_leaderboardPrefab);
                    _content = _leaderboard;
                    break;
                case TopWoodBarContentType.Gifting:
                    _gifts = _gifts ?? Instantiate(_giftsPrefab);
                    _content = _gifts;
                    break;
                case TopWoodBarContentType.PremiumStore:
                    _premiumStore = _premiumStore ?? Instantiate(_premiumStorePrefab);
                    // The store gets its data before the activation below, so a Show started by
                    // its re-enable scrolls for the new in-app type.
                    _premiumStore.SetData(data);
                    _content = _premiumStore;
                    break;
                case TopWoodBarContentType.FriendsConnect:
                    _friendsConnectView = _friendsConnectView ?? Instantiate(_friendsConnectPrefab);
                    // The showTrigger string is passed on as the friends view's opening source.
                    _friendsConnectView.OpeningSource = showTrigger;
                    _content = _friendsConnectView;
                    break;
                case TopWoodBarContentType.Attack:
                    // Attack and Steal have no view. SetContent(null) then shows the text area in
                    // place of the buttons and icon.
                    _content = null;
                    break;
                case TopWoodBarContentType.Steal:
                    _content = null;
                    break;
                default:
                    // Unknown types throw before _content or any bar area is changed.
                    throw new ArgumentOutOfRangeException("contentType", contentType, null);
            }

            if (_content != null)
            {
                // Passing false keeps the prefab's local layout relative to the container rather
                // than its world position.
                _content.transform.SetParent(_contentContainer, false);
                _content.gameObject.SetActive(true);
                // Content that does not implement ITopWoodBarContent becomes null here, so the bar
                // treats it as having no content even though it stays active.
                SetContent(_content as ITopWoodBarContent);
            }
            else
            {
                SetContent(null);
            }
        }

        private void SetContent(ITopWoodBarContent content)
        {
            // The button and icon areas and the text area are mutually exclusive: only one side is
            // ever active.
            _buttonsArea.SetActive(content != null);
            _iconArea.SetActive(content != null);
            _textArea.SetActive(content == null);

            if (content != null)
            {
                _woodBarIcon.sprite = content.TopWoodBarIcon;
                // Content must expose at least two Buttons. Entry 0 feeds the left toggle and
                // entry 1 the right.
                _leftButtonText.text = content.Buttons[0].Text;
                _rightButtonText.text = content.Buttons[1].Text;
                _leftButton.isOn = content.Buttons[0].IsPressed;
                _rightButton.isOn = content.Buttons[1].IsPressed;
            }
        }

        public void OnRibbonClicked()
        {
            RibbonClicked.SafeInvoke();
        }

        public void SetAllTogglesOff()
        {
            // Clears every toggle in the left button's ToggleGroup.
            _leftButton.group.SetAllTogglesOff();
        }

        public void ShowLoadingIcon()
        {
            _woodBarIcon.gameObject.SetActive(false);
            _loadingIcon.SetActive(true);
        }

        public void HideLoadingIcon()
        {
            _loadingIcon.SetActive(false);
            _woodBarIcon.gameObject.SetActive(true);
        }

        public void SetRibbonState(TopWoodBarRibbonState state)
        {
            // A state missing from the settings throws KeyNotFoundException. The Down state reuses
            // its sprite turned 180 degrees about Z.
            _ribbonButtonImage.sprite = _ribbonStateToSpriteDictionary[state];
            _ribbonButtonImage.transform.rotation = state == TopWoodBarRibbonState.Down
                ? Quaternion.Euler(0, 0, 180)
                : Quaternion.identity;
            // Resizes the image to the new sprite's own pixel size.
            _ribbonButtonImage.SetNativeSize();
        }

        private void CreateRibbonStateToSpriteDictionary()
        {
            _ribbonStateToSpriteDictionary = new Dictionary<TopWoodBarRibbonState, Sprite>();

            foreach (var pair in _ribbonIconSettings)
            {
                _ribbonStateToSpriteDictionary.Add(pair.RibbonState, pair.Icon);
            }
        }

        public void SetToggleButton(int buttonIndex, bool isOn)
        {
            // Any index other than 0 selects the right toggle.
            Toggle toggle = buttonIndex == 0 ? _leftButton : _rightButton;
            toggle.isOn = isOn;
        }
    }
}
