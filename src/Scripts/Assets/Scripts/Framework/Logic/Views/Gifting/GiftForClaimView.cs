/*
 * Displays one claimable gift card: callers push the gift's parts through separate setters (sender
 * picture and name, amount, valuable-type color, icon and text material, new status), then start
 * an expiration countdown. The stopwatch's Tick recolors the timer texts once the remaining time
 * reaches the warning threshold, and its End raises GiftExpired. ClaimClicked is raised from the
 * claim button unless the card is already waiting for a claim response. The claimed and expired
 * states stop the timer, gray the card out through per-instance materials built in Awake, hide the
 * claim button and show a stamp.
 */
using System;
using PirateKings.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    public class GiftForClaimView : strange.extensions.mediation.impl.View
    {
        public event Action ClaimClicked;
        public event Action GiftExpired;

        [SerializeField]
        private Image _senderProfileImage;
        [SerializeField]
        private Image _senderCrmProfileImage;
        [SerializeField]
        private GameObject _systemUserElement;
        [SerializeField]
        private GameObject _friendUserElement;
        [SerializeField]
        private GameObject _christmasTournamentUserElement;
        [SerializeField]
        private Color _cashGiftColor;
        [SerializeField]
        private Color _spinsGiftColor;
        [SerializeField]
        private Color _dailyCoindGiftColor;
        [SerializeField]
        private Color _shieldsGiftColor;
        [SerializeField]
        private Color _claimedColor;
        [SerializeField]
        private Color _claimedTextColor;
        /// <summary>
        /// Threshold in seconds at or below which the countdown turns to the warning color; the
        /// default of 86400 is 24 hours, and an inspector value overrides it.
        /// </summary>
        [SerializeField]
        private int _secondsToForWaningLevel = DEFAULT_REMAINING_SECONDS_TO_WARNING;
        [SerializeField]
        private Color _expirationTimerBackgroundColor;
        [SerializeField]
        private Image _expirationTimerBackground;
        [SerializeField]
        private Image _backgroundImage;
        [SerializeField]
        private Sprite _cashGiftValuableSprite;
        [SerializeField]
        private Sprite _spinsGiftValuableSprite;
        [SerializeField]
        private Sprite _dailyCoinGiftValuableSprite;
        [SerializeField]
        private Sprite _shieldGiftValuableSprite;
        [SerializeField]
        private TextMeshProUGUI _amountText;
        [SerializeField]
        private Text _senderNameText;
        [SerializeField]
        private TextMeshProUGUI _expiredInText;
        [SerializeField]
        private GameObject _isNewIndicator;
        [SerializeField]
        private Button _claimButton;
        [SerializeField]
        private GameObject _expiredStamp;
        [SerializeField]
        private GameObject _claimedStamp;
        [SerializeField]
        private Image _valuableIconImage;
        [SerializeField]
        private Material _outgraySourceMaterial;
        [SerializeField]
        private Material _outgrayTransparentSourceMaterial;
        [SerializeField]
        private StopWatchCustomFormat _expirationStopwatch;
        [SerializeField]
        private RawImage _userProfileFrameImage;
        [SerializeField]
        private Material _grayAmountMaterial;
        [SerializeField]
        private Text _expiresInCaption;
        [SerializeField]
        private GameObject _claimButtonClaimTextLayout;
        [SerializeField]
        private GameObject _claimButtonLoadingIconLayout;
        [SerializeField]
        private Material _cashAmountTextMaterial;
        [SerializeField]
        private Material _spinsAmountTextMaterial;
        [SerializeField]
        private Material _dailyCoinAmountTextMaterial;
        [SerializeField]
        private Material _shieldAmountTextMaterial;
        [SerializeField]
        private Material _claimedAmountTextMaterial;
        [SerializeField]
        private Color _warningExpirationColor;
        
        /// <summary>
        /// Kept only so callers can read it back through SourceGiftData; none of the display
        /// setters read from it.
        /// </summary>
        private GiftData _sourceGiftData;
        private Material _currentOutgrayMaterial;
        private Material _currentTransparentOutgrayMaterial;
        private const float OUTGRAY_ENABLED_VALUE = 1f;
        /// <summary>
        /// Float shader property set to OUTGRAY_ENABLED_VALUE on the two material copies made in
        /// Awake.
        /// </summary>
        private const string ENABLED_OUTGRAY_SHADER_PROPERTY_NAME = "_Enabled";
        /// <summary>
        /// Text left in the timer whenever the countdown is stopped, whether by expiry, claim or a
        /// direct call.
        /// </summary>
        private const string ZERO_EXPIRATION_TIME = "0m 0s";
        /// <summary>
        /// Set by SwitchToWaitingForClaimView and read by ClaimButtonClicked to block further
        /// clicks; nothing in this class clears it.
        /// </summary>
        private bool _isInWaitForClaimMode;
        private const int DEFAULT_REMAINING_SECONDS_TO_WARNING = 86400;

        protected override void Awake()
        {
            base.Awake();
            // new Material clones the source asset, so setting the shader flag changes only this
            // card's copy and not other renderers sharing the asset; the copies stay unused until
            // OutgrayElements assigns them.
            _currentOutgrayMaterial = new Material(_outgraySourceMaterial);
            _currentOutgrayMaterial.SetFloat(ENABLED_OUTGRAY_SHADER_PROPERTY_NAME, OUTGRAY_ENABLED_VALUE);
            _currentTransparentOutgrayMaterial = new Material(_outgrayTransparentSourceMaterial);
            _currentTransparentOutgrayMaterial.SetFloat(ENABLED_OUTGRAY_SHADER_PROPERTY_NAME, OUTGRAY_ENABLED_VALUE);
            
            // The remove-then-add pair guarantees the tick handler is registered once.
            _expirationStopwatch.Tick -= OnExpirationTimerTick;
            _expirationStopwatch.Tick += OnExpirationTimerTick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches both stopwatch events so the stopwatch keeps no handler pointing at this
            // destroyed view.
            _expirationStopwatch.Tick -= OnExpirationTimerTick;
            _expirationStopwatch.End -= OnStopWatchExpired;
        }

        public void SetGiftData(GiftData gift)
        {
            _sourceGiftData = gift;
        }

        public void SetStatus(GiftData.GiftStatusType status)
        {
            _isNewIndicator.SetActive(status == GiftData.GiftStatusType.New);
        }

        public void SetBackgroundColor(GiftValuableType valuable)
        {
            // The initial value is overwritten in every branch; any valuable type outside the four
            // listed falls back to cash, and the icon and text-material setters below use the same
            // fallback.
            var backgroundColor = _cashGiftColor;
            switch (valuable)
            {
                case GiftValuableType.Cash:
                    backgroundColor = _cashGiftColor;
                    break;
                case GiftValuableType.Spins:
                    backgroundColor = _spinsGiftColor;
                    break;
                case GiftValuableType.SlotCoin:
                    backgroundColor = _dailyCoindGiftColor;
                    break;
                case GiftValuableType.Shield:
                    backgroundColor = _shieldsGiftColor;
                    break;
                default:
                    backgroundColor = _cashGiftColor;
                    break;      
            }

            _backgroundImage.color = backgroundColor;
        }

        public void SetValuableIcon(GiftValuableType valuable)
        {
            var valuableIcon = _cashGiftValuableSprite;
            switch (valuable)
            {
                case GiftValuableType.Cash:
                    valuableIcon = _cashGiftValuableSprite;
                    break;
                case GiftValuableType.Spins:
                    valuableIcon = _spinsGiftValuableSprite;
                    break;
                case GiftValuableType.SlotCoin:
                    valuableIcon = _dailyCoinGiftValuableSprite;
                    break;
                case GiftValuableType.Shield:
                    valuableIcon = _shieldGiftValuableSprite;
                    break;
                default:
                    valuableIcon = _cashGiftValuableSprite;
                    break;
            }

            _valuableIconImage.sprite = valuableIcon;
        }

        public void SetValuableFontAndMaterial(GiftValuableType valuable)
        {
            switch (valuable)
            {
                case GiftValuableType.Cash:
                    _amountText.fontMaterial = _cashAmountTextMaterial;
                    break;
                case GiftValuableType.Spins:
                    _amountText.fontMaterial = _spinsAmountTextMaterial;
                    break;
                case GiftValuableType.SlotCoin:
                    _amountText.fontMaterial = _dailyCoinAmountTextMaterial;
                    break;
                case GiftValuableType.Shield:
                    _amountText.fontMaterial = _shieldAmountTextMaterial;
                    break;
                default:
                    _amountText.fontMaterial = _cashAmountTextMaterial;
                    break;
            }
        }

        public void SetSenderName(string senderName)
        {
            _senderNameText.text = Localization.FixRightToLeft(senderName);
        }

        public void SetAmount(string valuableAmount)
        {
            _amountText.text = valuableAmount;
        }

        public void SetProfilePicture(Sprite friendPicture)
        {
            // Each of the three sender-picture methods leaves exactly one of the friend, system
            // and tournament elements active.
            _friendUserElement.SetActive(true);
            _senderProfileImage.sprite = friendPicture;
            _systemUserElement.SetActive(false);
            _christmasTournamentUserElement.SetActive(false);
        }
        
        public void SetSystemTournamentPicture()
        {
            _friendUserElement.SetActive(false);
            _systemUserElement.SetActive(false);
            _christmasTournamentUserElement.SetActive(true);
        }
        
        public void SetSystemProfilePicture()
        {
            _friendUserElement.SetActive(false);
            _systemUserElement.SetActive(true);
            _christmasTournamentUserElement.SetActive(false);
        }

        public void StartExpirationTimer(int remainingSeconds)
        {
            // Stopping first lets this be called again to restart with a new remaining time.
            _expirationStopwatch.Stop();
            _expirationStopwatch.StartTimer(remainingSeconds);
            // Remove-then-add keeps OnStopWatchExpired attached once across repeated starts, since
            // StopExpirationTimer detaches it.
            _expirationStopwatch.End -= OnStopWatchExpired;
            _expirationStopwatch.End += OnStopWatchExpired;
            // Applies the warning check at once instead of waiting for the first tick: starting at
            // 3600 seconds against the 86400 default turns the texts warning-colored immediately,
            // while 90000 leaves them unchanged. Once the tick handler has detached itself, this
            // direct call is the only way a restart gets the check, because only Awake attaches
            // it.
            OnExpirationTimerTick(remainingSeconds);
        }
        
        public void ClaimButtonClicked()
        {
            // After SwitchToWaitingForClaimView has run, further clicks raise nothing, so one card
            // cannot send a second claim while the first is pending.
            if (_isInWaitForClaimMode)
            {
                return;
            }
            
            ClaimClicked.SafeInvoke();
        }

        private void OnStopWatchExpired()
        {
            // Listeners hear of the expiry first; StopExpirationTimer then detaches End and writes
            // ZERO_EXPIRATION_TIME into the timer text.
            GiftExpired.SafeInvoke();

            StopExpirationTimer();
        }
        
        private void OnExpirationTimerTick(int remainingSeconds)
        {
            // The comparison is inclusive: with the default threshold, 86401 returns here and
            // 86400 switches both texts to the warning color.
            if (remainingSeconds > _secondsToForWaningLevel)
            {
                return;
            }

            _expiredInText.color = _warningExpirationColor;
            _expiresInCaption.color = _warningExpirationColor;
            // Once the warning is applied the handler detaches itself, so later ticks do no work
            // and cannot repaint the texts after OutgrayElements recolors them.
            _expirationStopwatch.Tick -= OnExpirationTimerTick;
        }

        public void StopExpirationTimer()
        {
            // End is detached before stopping so GiftExpired is not raised for a countdown stopped
            // by a claim or by a caller.
            _expirationStopwatch.End -= OnStopWatchExpired;
            _expirationStopwatch.Stop();
            _expiredInText.text = ZERO_EXPIRATION_TIME;
        }

        public void SwitchToWaitingForClaimView()
        {
            // Swaps the claim label for a loading icon; the button stays active, but
            // ClaimButtonClicked ignores it from now on.
            _isInWaitForClaimMode = true;
            _claimButtonClaimTextLayout.SetActive(false);
            _claimButtonLoadingIconLayout.SetActive(true);
        }

        public void SwitchToClaimedView()
        {
            // Stopping the timer first means GiftExpired cannot be raised for a gift already shown
            // as claimed.
            StopExpirationTimer();
            OutgrayElements();
            _isNewIndicator.SetActive(false);
            _claimButton.gameObject.SetActive(false);
            // Both claim-button layouts are hidden here, clearing the loading icon left by the
            // waiting state; the expired view skips this because the whole button is hidden
            // anyway.
            _claimButtonClaimTextLayout.SetActive(false);
            _claimButtonLoadingIconLayout.SetActive(false);
            _claimedStamp.SetActive(true);
        }

        public void SwitchToExpiredView()
        {
            StopExpirationTimer();
            OutgrayElements();
            _isNewIndicator.SetActive(false);
            _claimButton.gameObject.SetActive(false);
            _expiredStamp.SetActive(true);
        }

        /// <summary>
        /// Shared by the claimed and expired views; it replaces the per-type background color, the
        /// text material and any warning colors set earlier with the fixed claimed colors and the
        /// gray material copies.
        /// </summary>
        private void OutgrayElements()
        {
            _senderProfileImage.material = _currentOutgrayMaterial;
            _senderCrmProfileImage.material = _currentTransparentOutgrayMaterial;
            _valuableIconImage.material = _currentTransparentOutgrayMaterial;
            _userProfileFrameImage.material = _currentTransparentOutgrayMaterial;
            _amountText.fontMaterial = _claimedAmountTextMaterial;
            _backgroundImage.color = _claimedColor;
            _senderNameText.color = _claimedTextColor;
            _expiredInText.color = _claimedTextColor;
            _expirationTimerBackground.color = _expirationTimerBackgroundColor;
            _expiresInCaption.color = _claimedTextColor;
        }

        public GiftData SourceGiftData
        {
            // Returns whatever SetGiftData last stored, or null if it was never called.
            get
            {
                return _sourceGiftData;
            }
        }
    }
}
