/*
 * Drives a tournament popup through its open animation, main panel, leaderboard, explanation,
 * claim-prize and close states. Awake links the animator's open and close state behaviours to
 * callbacks. As a result, PlayOpenAnimation returns a promise that settles when opening finishes,
 * and Close reports the close only after the close animation ends. SetView and UpdateRemainingTime
 * fill the score, name, avatar and countdown, and StartCalculatingResultsAnimation swaps the
 * countdown for a looping dotted label. The Show methods switch which child view is visible and
 * record the result in _popupStateType, which callers read through PopupStateType. Text, images
 * and the calculating label are mirrored into the explanation and claim-prize child views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Experiments.PirateKings.Animation;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Views;
using PirateKings.Utils;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentPopupView : BasePopupView
    {
        public event Action ExplanationClick;
        
        private const string OPEN_POPUP_TRIGGER_NAME = "OpenPopup";
        private const string CLOSE_POPUP_TRIGGER_NAME = "ClosePopup";

        private const string OPEN_POPUP_STATE_BEHAVIOUR_NAME = "TournamentPopupOpen";
        private const string CLOSE_POPUP_STATE_BEHAVIOUR_NAME = "TournamentPopupClose";

        private const string PLAYER_SCORE_LABEL = "Your score: ";
        private const string COLLECT_SKULLS_LABEL = "Collect ";
        private const string CALCULATING_RESULTS_LABEL = "Calculating results";
        
        private const float CALCULATING_RESULTS_ANIMATION_INTERVAL = 0.5f;

        [Header("Popup UI")]
        [SerializeField]
        private Image _upperBar;
        [SerializeField]
        private Image _lowerBar;
        [SerializeField]
        private Image _leaderboardCounterDefault;

        [Header("Popup Content")]
        [SerializeField]
        private TextMeshProUGUI _playerScoreText;
        [SerializeField]
        private Image _currentPlayerImage;
        [SerializeField]
        private Image _scorePanelPointsImage;
        [SerializeField]
        private Image _infoButtonIcon;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private GameObject _contentView;

        [SerializeField]
        private GameObject _leaderboardDisabledView;

        [SerializeField]
        private Image _leaderboardDisabledPointsImage;

        [SerializeField]
        private GameObject _leaderboardView;

        [SerializeField]
        private GameObject _remainingTimePanel;
        [SerializeField]
        private TextMeshProUGUI _remainingTimeText;
        [SerializeField]
        private TextMeshProUGUI _calculatingResultsText;

        [SerializeField]
        private TournamentListView _tournamentLeaderboardListView;

        [SerializeField]
        private TextMeshProUGUI _skullsAmountToCollectText;

        [SerializeField]
        private TextMeshProUGUI _currentPlayerNameText;

        [SerializeField]
        private TournamentExplanationView _tournamentExplanationView;
        
        [SerializeField]
        private TournamentClaimPrizeView _claimPrizeView;
        private IEnumerator _animateCalculatingResultsCoroutine;
        private AnimatorEventTriggersController _animatorEventController;
        private Promise _tournamentPopupOpenAnimationEndPromise;
        
        /// <summary>
        /// Records which part of the popup is showing. It is set by ShowClaimPrizeView,
        /// ShowLeaderboardDisabledView, ShowLeaderboardView, ShowContentView and
        /// ShowExplanationView, and the Hide methods leave it unchanged.
        /// </summary>
        private TournamentPopupStateType _popupStateType;

        public TournamentPopupStateType PopupStateType { get { return _popupStateType; } }

        protected override void Awake()
        {
            base.Awake();

            // Each entry ties an animator state behaviour name to an exit callback. Exiting the
            // open state resolves the opening promise, and exiting the close state reports the
            // close to the base popup.
            var animEventsData = new AnimatorEventTriggerData[]
            {
                new AnimatorEventTriggerData(OPEN_POPUP_STATE_BEHAVIOUR_NAME, null, OnOpenAnimationExit),
                new AnimatorEventTriggerData(CLOSE_POPUP_STATE_BEHAVIOUR_NAME, null, OnCloseAnimationExit)
            };

            _animatorEventController = new AnimatorEventTriggersController(_animator, animEventsData);
        }

        protected override void OnDestroy()
        {
            // Disposes the animator event links before the base popup's own teardown.
            if (_animatorEventController != null)
            {
                _animatorEventController.Dispose();
            }
            base.OnDestroy();
        }
        
        public void UpdateAssets(TournamentVisualData tournamentVisualData)
        {
            // Null visual data leaves every sprite as it was.
            if (tournamentVisualData == null)
            {
                return;
            }

            _upperBar.sprite = tournamentVisualData.UpperBar;
            _lowerBar.sprite = tournamentVisualData.LowerBar;
            _infoButtonIcon.sprite = tournamentVisualData.InfoIcon;
            _leaderboardCounterDefault.sprite = tournamentVisualData.CounterDefaultSprite;

            //Points images
            _scorePanelPointsImage.sprite = tournamentVisualData.PointsSmallSprite;
            // The same small points sprite goes to the score panel, the locked leaderboard, the
            // explanation view and the claim view, so all four show one icon.
            _leaderboardDisabledPointsImage.sprite = tournamentVisualData.PointsSmallSprite;
            _tournamentExplanationView.Initialize(tournamentVisualData.PointsSmallSprite);
            _claimPrizeView.Initialize(tournamentVisualData.PointsSmallSprite);
        }

        /// <summary>
        /// Fills the main panel for a running tournament. It finishes by showing the timer panel
        /// and clearing the calculating-results label in both this popup and the explanation view.
        /// </summary>
        public void SetView(long playerScore, SimplePlayer currentPlayer, double remainingSeconds, IList<TournamentActionViewData> actionsViewData)
        {
            _playerScoreText.text = PLAYER_SCORE_LABEL + playerScore;
            _currentPlayerNameText.text = currentPlayer.Name;
            _tournamentExplanationView.SetExplanationView(actionsViewData);
            UpdateRemainingTime(remainingSeconds);
            SetProfileImage(currentPlayer);

            _remainingTimePanel.SetActive(true);
            UpdateCalculatingResultsLabel(String.Empty);
        }

        public void UpdateRemainingTime(double remainingSeconds)
        {
            // The cast drops the fraction, so 59.9 seconds is formatted as 59. The same formatted
            // text is passed to the explanation view as its end date.
            var formattedTime = TimersTimeDefaultFormatHelper.GetFormatedTime((int)remainingSeconds, 24);
            _remainingTimeText.text = formattedTime;
            
            _tournamentExplanationView.UpdateEndDate(formattedTime);
        }

        /// <summary>
        /// Hides the timer and starts the label loop. The coroutine is kept in a field so
        /// StopCalculatingResultsAnimation can stop this exact instance.
        /// </summary>
        public void StartCalculatingResultsAnimation()
        {
            _remainingTimePanel.SetActive(false);
            _tournamentExplanationView.ShowCalculatingResultsView();
            
            _animateCalculatingResultsCoroutine = AnimateCalculatingResultsLabel();
            StartCoroutine(_animateCalculatingResultsCoroutine);
        }

        public void StopCalculatingResultsAnimation()
        {
            // Stopping leaves whichever dotted label was written last on screen.
            if (_animateCalculatingResultsCoroutine != null)
            {
                StopCoroutine(_animateCalculatingResultsCoroutine);
            }
        }

        /// <summary>
        /// Runs until stopped, cycling the label through zero to three trailing dots every 0.5
        /// seconds, so one full cycle takes 2 seconds.
        /// </summary>
        private IEnumerator AnimateCalculatingResultsLabel()
        {
            while (true)
            {
                UpdateCalculatingResultsLabel(CALCULATING_RESULTS_LABEL);
                yield return new WaitForSeconds(CALCULATING_RESULTS_ANIMATION_INTERVAL);

                UpdateCalculatingResultsLabel(string.Concat(CALCULATING_RESULTS_LABEL, "."));
                yield return new WaitForSeconds(CALCULATING_RESULTS_ANIMATION_INTERVAL);

                UpdateCalculatingResultsLabel(string.Concat(CALCULATING_RESULTS_LABEL, ".."));
                yield return new WaitForSeconds(CALCULATING_RESULTS_ANIMATION_INTERVAL);

                UpdateCalculatingResultsLabel(string.Concat(CALCULATING_RESULTS_LABEL, "..."));
                yield return new WaitForSeconds(CALCULATING_RESULTS_ANIMATION_INTERVAL);
            }
        }

        /// <summary>
        /// Writes the same text to this popup and to the explanation view so both stay in step.
        /// </summary>
        public void UpdateCalculatingResultsLabel(string text)
        {
            _calculatingResultsText.text = text;
            _tournamentExplanationView.UpdateCalculatingResultsLabel(text);
        }

        /// <summary>
        /// Hides the locked leaderboard, the leaderboard and the main content before showing the
        /// claim view with the ended tournament's score, rank and prizes.
        /// </summary>
        public void ShowClaimPrizeView(long playerScore, int playerRank, List<TournamentValuableGift> endedTournamentPrize)
        {
            _popupStateType = TournamentPopupStateType.ClaimViewOpen;
            
            HideLeaderboardDisabledView();
            HideLeaderboardView();
            HideContentView();

            _claimPrizeView.gameObject.SetActive(true);
            _claimPrizeView.SetClaimPrizeView(playerScore, playerRank, endedTournamentPrize);
            // Removing the handler before adding it keeps it attached exactly once, even if this
            // method is called repeatedly.
            _claimPrizeView.ClaimClick -= OnClaimPrizeButtonClicked;
            _claimPrizeView.ClaimClick += OnClaimPrizeButtonClicked;
        }

        public void InitializeLeaderboard(List<TournamentViewData> tournamentLeaderboardList)
        {
            // FindIndex returns -1 when no entry is the current player, and clamping turns that
            // into 0 so the list scrolls to the top. With the player at index 7, the list scrolls
            // to 7.
            var scrollToIndex = Mathf.Max(0, tournamentLeaderboardList.FindIndex(itemData => itemData.IsCurrentPlayer));
            
            _tournamentLeaderboardListView.Init(tournamentLeaderboardList);
            _tournamentLeaderboardListView.ScrollToPosition(scrollToIndex);
        }

        /// <summary>
        /// Hides the child views and starts the close animation. The close is reported only when
        /// that animation's state exits, through OnCloseAnimationExit.
        /// </summary>
        public void Close()
        {
            HideContentView();
            HideClaimPrizeView();
            HideExplanationView();
            
            _animator.SetTrigger(CLOSE_POPUP_TRIGGER_NAME);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasTournamentPopupClose, isLoop: false, delay: 0f);
        }

        /// <summary>
        /// Each call creates a new promise, which OnOpenAnimationExit resolves when the open state
        /// behaviour exits. Callers can chain on it to act once the popup has finished opening.
        /// </summary>
        public IPromise PlayOpenAnimation()
        {
            _tournamentPopupOpenAnimationEndPromise = new Promise();
            _animator.SetTrigger(OPEN_POPUP_TRIGGER_NAME);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.GenericTournamentPopupOpen, isLoop: false, delay: 0.1f);
            
            return _tournamentPopupOpenAnimationEndPromise;
        }

        private void OnOpenAnimationExit()
        {
            // Resolves only a promise that is still pending, so a repeated exit callback does not
            // try to settle it twice.
            if (_tournamentPopupOpenAnimationEndPromise != null &&
                _tournamentPopupOpenAnimationEndPromise.CurState != PromiseState.Resolved &&
                _tournamentPopupOpenAnimationEndPromise.CurState != PromiseState.Rejected)
            {
                _tournamentPopupOpenAnimationEndPromise.Resolve();
            }
        }

        private void OnCloseAnimationExit()
        {
            ReportCloseClicked();
        }

        public void ShowLeaderboardDisabledView(int skullsToCollect)
        {
            _leaderboardDisabledView.SetActive(true);
            _skullsAmountToCollectText.text = COLLECT_SKULLS_LABEL + skullsToCollect;
            _popupStateType = TournamentPopupStateType.LeaderboardLocked;
        }

        public void HideLeaderboardDisabledView()
        {
            _leaderboardDisabledView.SetActive(false);
        }

        public void ShowLeaderboardView()
        {
            _leaderboardView.SetActive(true);
            _popupStateType = TournamentPopupStateType.LeaderboardOpen;
        }

        public void HideLeaderboardView()
        {
            _leaderboardView.SetActive(false);
        }

        public void HideContentView()
        {
            _contentView.SetActive(false);
        }

        /// <summary>
        /// When the flag is set, the explanation is shown instead of the content. Otherwise the
        /// state is rebuilt from whichever leaderboard view is active, checking the locked view
        /// first, and it becomes Unknown when neither is active.
        /// </summary>
        public void ShowContentView(bool showExplanationOnStart)
        {
            if (showExplanationOnStart)
            {
                ShowExplanationView();
            }
            else
            {
                _contentView.SetActive(true);

                if (_leaderboardDisabledView.activeSelf)
                {
                    _popupStateType = TournamentPopupStateType.LeaderboardLocked;
                }
                else if (_leaderboardView.activeSelf)
                {
                    _popupStateType = TournamentPopupStateType.LeaderboardOpen;
                }
                else
                {
                    _popupStateType = TournamentPopupStateType.Unknown;
                }
            }
        }

        /// <summary>
        /// Plays the click sound, switches to the explanation and then notifies listeners through
        /// ExplanationClick.
        /// </summary>
        public void OnExplanationButtonClicked()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.UIClick, isLoop: false, delay: 0f);
            ShowExplanationView();
            ExplanationClick.SafeInvoke();
        }

        /// <summary>
        /// Leaving the explanation always shows the main content and recomputes the state from the
        /// active leaderboard view.
        /// </summary>
        public void OnExplanationViewCloseButtonClicked()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.UIClick, isLoop: false, delay: 0f);
            HideExplanationView();
            ShowContentView(showExplanationOnStart: false);
        }
        
        /// <summary>
        /// Claiming closes the whole popup. Close also detaches this handler through
        /// HideClaimPrizeView.
        /// </summary>
        public void OnClaimPrizeButtonClicked()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.UIClick, isLoop: false, delay: 0f);
            Close();
        }

        /// <summary>
        /// The content and the explanation are never shown together: the content is hidden before
        /// the explanation is turned on.
        /// </summary>
        private void ShowExplanationView()
        {
            HideContentView();
            _tournamentExplanationView.gameObject.SetActive(true);

            _popupStateType = TournamentPopupStateType.ExplanationOpen;
        }

        private void HideExplanationView()
        {
            _tournamentExplanationView.gameObject.SetActive(false);
        }

        private void SetProfileImage(SimplePlayer playerData)
        {
            // With an FBID of 0, the pirate avatar is loaded. Otherwise the profile picture is
            // fetched by FBID and arrives later through OnFacebookImageReceived.
            if (playerData.FBID == 0)
            {
                SetPlayerAvatar(playerData.PirateAvatar);           
            }
            else
            {
                ProfileImageHelper.GetFacebookProfileImage(playerData.FBID.ToString(), OnFacebookImageReceived);         
            }
        }

        void SetPlayerAvatar(string pirateAvatarId)
        {
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, UpdatePlayerProfileImage);
        }

        void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            // A null sprite from the fetch falls back to the default pirate avatar from the avatar
            // inventory.
            if (sprite == null)
            {
                SetPlayerAvatar(JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId);
                return;
            }
            
            UpdatePlayerProfileImage(sprite);
        }

        /// <summary>
        /// Keeps the header image and the claim view's player image the same.
        /// </summary>
        private void UpdatePlayerProfileImage(Sprite sprite)
        {
            _currentPlayerImage.sprite = sprite;
            _claimPrizeView.UpdateClaimPrizePlayerProfileImage(sprite);
        }
        
        /// <summary>
        /// Detaching here means the claim handler stays attached only between ShowClaimPrizeView
        /// and the next Close.
        /// </summary>
        private void HideClaimPrizeView()
        {
            _claimPrizeView.ClaimClick -= OnClaimPrizeButtonClicked;
            _claimPrizeView.gameObject.SetActive(false);
        }
    }
}
