/*
 * Renders one row of a virtual tournament leaderboard list as either a player entry or a prize
 * tier header. Refresh stores the data through the base class, then SetViewData picks the layout:
 * a tier row when the data carries prize tier info and a matching TierViewData exists, otherwise a
 * player row. Player rows fill in rank, name and score, colour the rank by tier, switch between
 * current-player and default colours, and load the profile picture asynchronously from a Facebook
 * id or an avatar id. Image callbacks check that the row still shows the same entry, because it
 * may be refreshed with other data before they return. Tier rows split the tier name, tint the
 * gradient images with the tier colour, and show one prize slot per gift type.
 */
using System.Linq;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Components.UI;
using PirateKings.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentLeaderboardItemView : VirtualListItemView<TournamentViewData>
    {
        /// <summary>
        /// Shown in a tier row whose prize list is null, in place of the tier name.
        /// </summary>
        private const string NO_REWARDS_TIER_TITLE = "Stay above this line to win prizes";
        
        [Header("Player View")]
        [SerializeField] private GameObject _playerView;
        [SerializeField] private Image _playerViewBackgroundImage;
        [SerializeField] private TextMeshProUGUI _playerRankText;
        
        [SerializeField] private Image _profileImage;
        [SerializeField] private Image _pointsImage;
        [SerializeField] private TextMeshProUGUI _playerNameText;
        [SerializeField] private TextMeshProUGUI _playerPointsText;
        
        [SerializeField] private Color _currentPlayerBackgroundColor;
        [SerializeField] private Color _currentPlayerTextColor;
        [SerializeField] private Sprite _currentPlayerPointsDefaultSprite;
        [SerializeField] private Sprite _pointsDefaultSprite;

        [Header("Tier View")]
        [SerializeField] private GameObject _tierView;
        [SerializeField] private GradientMappedImage _tierViewBackgroundData;
        [SerializeField] private GradientMappedImage _tierCupData;
        
        [SerializeField] private TextMeshProUGUI _tierNamePrimaryText;
        [SerializeField] private TextMeshProUGUI _tierNameSecondaryText;
        [SerializeField] private Sprite _tierViewBackgroundImage;
        [SerializeField] private Color _tierBackgroundLightestColor;
        [SerializeField] private Color _tierNoRewardsBackgroundColor;
        [SerializeField] private TextMeshProUGUI _tierNoRewardsText;
        /// <summary>
        /// GetTierViewData searches this array by TierId; an id with no entry yields null, and two
        /// entries sharing an id make SingleOrDefault throw.
        /// </summary>
        [SerializeField] private TierViewData[] _tiersViewData;
        
        [SerializeField] private GameObject _cashPrizeView;
        [SerializeField] private TextMeshProUGUI _cashPrizeAmountText;

        [SerializeField] private GameObject _spinsPrizeView;
        [SerializeField] private TextMeshProUGUI _spinsPrizeAmountText;

        [SerializeField] private GameObject _dailyCoinPrizeView;
        [SerializeField] private TextMeshProUGUI _dailyCoinPrizeAmountText;

        [SerializeField] private GameObject _shieldsPrizeView;
        [SerializeField] private TextMeshProUGUI _shieldsPrizeAmountText;

        /// <summary>
        /// Captured in Awake so SetDefaultPlayerView can restore them after a reused row has shown
        /// the current player's colours.
        /// </summary>
        private Color _defaultPlayerViewBackgroundColor;
        private Color _defaultPlayerViewTextColor;

        /// <summary>
        /// Facebook id of the latest image request; OnFacebookImageReceived ignores replies for any
        /// other id.
        /// </summary>
        private string _currentPlayerFBID;

        protected void Awake()
        {
            // Read before any Refresh recolours these components, so they hold the colours set on
            // the prefab.
            _defaultPlayerViewBackgroundColor = _playerViewBackgroundImage.color;
            _defaultPlayerViewTextColor = _playerNameText.color;
        }

        public override void Refresh(TournamentViewData data)
        {
            base.Refresh(data);
            SetViewData();
        }

        private void SetViewData()
        {
            // Falls back to the player row when there is no prize tier data or no TierViewData
            // matches its id.
            if (Data.PrizeTierViewData != null)
            {
                var tierViewData = GetTierViewData(Data.PrizeTierViewData.TierId);
                if (tierViewData != null)
                {
                    SetPrizeTierView(Data.PrizeTierViewData.TierName, tierViewData, Data.PrizeTierViewData.Prizes);
                    return;
                }
            }
            SetPlayerView(Data.LeaderboardPositionData, Data.PlayerTierId);
        }

        private TierViewData GetTierViewData(int tierId)
        {
            // Ids above the last array index are clamped down to it: with 5 entries, lastTierIndex
            // is 4 and tierId 7 becomes 4. Negative ids are not clamped.
            var lastTierIndex = _tiersViewData.Length - 1;
            tierId = System.Math.Min(tierId, lastTierIndex);

            var tierViewData = _tiersViewData.SingleOrDefault(t => t.TierId == tierId);
            return tierViewData;
        }

        private void SetPlayerView(TournamentLeaderboardPosition positionData, int tierId)
        {
            var tierViewData = GetTierViewData(tierId);
            
            _playerView.SetActive(true);
            _tierView.SetActive(false);
            
            _playerNameText.text = positionData.PlayerName;
            _playerPointsText.text = positionData.Score.ToString();
            _playerRankText.text = Data.PlayerRank.ToString();
            // With no matching tier entry, the rank text keeps whatever colour it already had.
            if (tierViewData != null)
            {
                _playerRankText.color = tierViewData.TierBackgroundDarkestColor;
            }
            
            SetProfileImage(Data);

            // Both branches set every colour and the points sprite, so a reused row drops its
            // previous highlight.
            if (Data.IsCurrentPlayer)
            {
                SetCurrentPlayerView();
            }
            else
            {
                SetDefaultPlayerView();
            }
        }

        private void SetCurrentPlayerView()
        {
            _playerViewBackgroundImage.color = _currentPlayerBackgroundColor;
            _playerNameText.color = _currentPlayerTextColor;
            _playerPointsText.color = _currentPlayerTextColor;
            // The per-entry sprite from the data wins; the serialized default is used only when it
            // is null.
            _pointsImage.sprite = Data.PointsIconCurrentPlayerSprite ?? _currentPlayerPointsDefaultSprite;
        }
        
        private void SetDefaultPlayerView()
        {
            _playerViewBackgroundImage.color = _defaultPlayerViewBackgroundColor;
            _playerNameText.color = _defaultPlayerViewTextColor;
            _playerPointsText.color = _defaultPlayerViewTextColor;
            _pointsImage.sprite = Data.PointsIconSprite ?? _pointsDefaultSprite;
        }

        private void SetPrizeTierView(
            string tierName, TierViewData tierViewData, System.Collections.Generic.IList<TournamentValuableGift> prizes)
        {
            var tierColor = tierViewData.TierBackgroundDarkestColor;

            const char split = ' ';
            
            var tierNamePrimary = tierName;
            var tierNameSecondary = string.Empty;
            // A name with exactly one space splits into two lines, so "Gold League" becomes "Gold"
            // and "League". With two or more spaces the whole name stays on the primary line and
            // the secondary line is empty.
            if (tierName.Contains(split))
            {
                var tierSplit = tierName.Split(split);
                if (tierSplit.Length == 2)
                {
                    tierNamePrimary = tierSplit[0];
                    tierNameSecondary = tierSplit[1];
                }
            }

            _tierView.SetActive(true);
            _playerView.SetActive(false);

            // The gradient image is disabled while its sprite, brightness and colours change, then
            // re-enabled after the texts are set; the cup and the profile image follow the same
            // toggle pattern.
            _tierViewBackgroundData.enabled = false;
            _tierViewBackgroundData.sprite = _tierViewBackgroundImage;
            _tierViewBackgroundData.Brightness = 0;
            _tierViewBackgroundData.LightestColor = _tierBackgroundLightestColor;
            _tierViewBackgroundData.DarkestColor = tierColor;

            _tierCupData.gameObject.SetActive(tierViewData.ShowCup);
            _tierCupData.enabled = false;
            _tierCupData.LightestColor = tierColor;
            _tierCupData.enabled = true;

            _tierNamePrimaryText.text = tierNamePrimary;
            _tierNamePrimaryText.color = tierColor;
            _tierNameSecondaryText.text = tierNameSecondary;
            _tierNameSecondaryText.color = tierColor;
            _tierViewBackgroundData.enabled = true;
            
            // All four slots are hidden first, so only gifts in the current list appear. Gift
            // types outside the four handled cases show no slot.
            _cashPrizeView.SetActive(false);
            _spinsPrizeView.SetActive(false);
            _dailyCoinPrizeView.SetActive(false);
            _shieldsPrizeView.SetActive(false);

            // Only a null list shows the no-rewards banner; an empty list keeps the tier styling
            // and simply shows no prize slots.
            if (prizes == null)
            {
                _tierViewBackgroundData.LightestColor = _tierNoRewardsBackgroundColor;
                _tierViewBackgroundData.DarkestColor = _tierNoRewardsBackgroundColor;
                _tierCupData.gameObject.SetActive(false);
                _tierNamePrimaryText.text = string.Empty;
                _tierNameSecondaryText.text = string.Empty;
                _tierNoRewardsText.text = NO_REWARDS_TIER_TITLE;
                return;
            }
            
            // Cleared because a reused row may still show the banner from an earlier no-rewards
            // tier.
            _tierNoRewardsText.text = string.Empty;
            foreach (var tierPrize in prizes)
            {
                SetTierPrizeView(tierPrize);
            }
        }

        private void SetTierPrizeView(TournamentValuableGift tierPrize)
        {
            // The helper formats the amount once, and the result goes to the slot matching the
            // gift type. If two gifts share a type, the later one's text overwrites the earlier.
            var amountStr = CashAmountFormatHelper.GetStringForAmountKM(tierPrize.Amount);
            switch (tierPrize.Valuable)
            {
                case GiftValuableType.Cash:
                    _cashPrizeView.SetActive(true);
                    _cashPrizeAmountText.text = amountStr;
                    break;
                
                case GiftValuableType.Spins:
                    _spinsPrizeView.SetActive(true);
                    _spinsPrizeAmountText.text = amountStr;
                    break;
                
                case GiftValuableType.SlotCoin:
                    _dailyCoinPrizeView.SetActive(true);
                    _dailyCoinPrizeAmountText.text = amountStr;
                    break;
                                    
                case GiftValuableType.Shield:
                    _shieldsPrizeView.SetActive(true);
                    _shieldsPrizeAmountText.text = amountStr;
                    break;
            }
        }

        private void SetProfileImage(TournamentViewData data)
        {
            // Cleared first so a reused row does not show the previous player's picture while the
            // new one loads.
            _profileImage.sprite = null;

            _currentPlayerFBID = data.LeaderboardPositionData.FBID;
            // A null or empty Facebook id loads the avatar by id; otherwise the Facebook picture
            // is requested, with OnFacebookImageReceived as the callback.
            if (_currentPlayerFBID.IsNullOrEmpty())
            {
                SetPlayerAvatar(data.LeaderboardPositionData.Avatar);
                return;
            }

            ProfileImageHelper.GetFacebookProfileImage(_currentPlayerFBID, OnFacebookImageReceived);
        }

        private void SetPlayerAvatar(string pirateAvatarId)
        {
            // Captures the current data object; the callback applies the sprite only if the row is
            // still bound to that same reference.
            TournamentViewData data = Data;
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite => { if (Data == data) UpdatePlayerProfileImage(sprite); });
        }

        private void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            // Drops replies for an earlier request, because the row has since been refreshed with
            // a different Facebook id.
            if (_currentPlayerFBID != scopeId)
            {
                return;
            }

            // A missing Facebook picture falls back to the default avatar, which goes through the
            // same stale-data check in SetPlayerAvatar.
            if (sprite == null)
            {
                SetPlayerAvatar(JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId);
                return;
            }

            UpdatePlayerProfileImage(sprite);
        }

        private void UpdatePlayerProfileImage(Sprite sprite)
        {
            // Callbacks can arrive late, so this returns early when the image component is missing
            // or has been destroyed.
            if (_profileImage == null)
            {
                return;
            }

            _profileImage.enabled = false;
            _profileImage.sprite = sprite;
            _profileImage.enabled = true;
        }
    }
}
