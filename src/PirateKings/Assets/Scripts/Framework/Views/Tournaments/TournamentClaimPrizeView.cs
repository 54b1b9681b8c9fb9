/*
 * Shows the end-of-tournament result: score, rank, a won or lost title and panel, and one panel
 * per prize type. SetClaimPrizeView decides won or lost from whether the prize list has any
 * entries, hides all four prize panels, then turns on the panel for each gift. The claim button
 * raises ClaimClick, and the player image and points sprite are set by separate calls.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentClaimPrizeView : MonoBehaviour
    {
        private const string TOURNAMENT_WON_LABEL = "YOU WON";
        private const string TOURNAMENT_LOST_LABEL = "SORRY...";

        [SerializeField] private Image _claimPrizePlayerImage;
        [SerializeField] private TextMeshProUGUI _claimPrizeTitle;
        [SerializeField] private TextMeshProUGUI _claimPrizePlayerScore;
        [SerializeField] private TextMeshProUGUI _claimPrizePlayerRank;
        
        [SerializeField] private GameObject _wonTournamentView;
        [SerializeField] private GameObject _lostTournamentView;
        
        [SerializeField] private GameObject _cashPrizeView;
        [SerializeField] private TextMeshProUGUI _cashPrizeAmountText;

        [SerializeField] private GameObject _spinsPrizeView;
        [SerializeField] private TextMeshProUGUI _spinsPrizeAmountText;

        [SerializeField] private GameObject _dailyCoinPrizeView;
        [SerializeField] private TextMeshProUGUI _dailyCoinPrizeAmountText;

        [SerializeField] private GameObject _shieldsPrizeView;
        [SerializeField] private TextMeshProUGUI _shieldsPrizeAmountText;

        [SerializeField] private Image _pointsImage;

        public event Action ClaimClick;

        /// <summary>
        /// Sets only the points sprite; it can be called before or after SetClaimPrizeView.
        /// </summary>
        public void Initialize(Sprite pointsImage)
        {
            _pointsImage.sprite = pointsImage;
        }
        
        public void SetClaimPrizeView(
            long playerScore, int playerRank, List<TournamentValuableGift> endedTournamentPrize)
        {
            _claimPrizePlayerScore.text = playerScore.ToString();
            // The rank text is cleared first, so a rank of 0 or below leaves it empty instead of
            // keeping an older value.
            _claimPrizePlayerRank.text = string.Empty;

            if (playerRank > 0)
            {
                // A rank of 3 is shown as "#3".
                _claimPrizePlayerRank.text = "#" + playerRank;
            }

            // Winning means the prize list is non-null with at least one gift; a null or empty
            // list takes the lost branch.
            var playerWon = endedTournamentPrize != null && endedTournamentPrize.Count > 0;

            if (playerWon)
            {
                _lostTournamentView.SetActive(false);
                _wonTournamentView.SetActive(true);

                _claimPrizeTitle.text = TOURNAMENT_WON_LABEL;

                // All prize panels are hidden first, so only the types in this prize list end up
                // visible.
                _cashPrizeView.SetActive(false);
                _spinsPrizeView.SetActive(false);
                _dailyCoinPrizeView.SetActive(false);
                _shieldsPrizeView.SetActive(false);

                // If two gifts share a type, the later one's amount overwrites the text of the
                // same panel.
                foreach (var tierPrize in endedTournamentPrize)
                {
                    SetTierPrizeView(tierPrize);
                }
            }
            else
            {
                // The prize panels keep their earlier state here, but the won view is hidden.
                _wonTournamentView.SetActive(false);
                _lostTournamentView.SetActive(true);
                _claimPrizeTitle.text = TOURNAMENT_LOST_LABEL;
            }
        }

        /// <summary>
        /// Raises ClaimClick through the SafeInvoke extension.
        /// </summary>
        public void OnClaimPrizeButtonClicked()
        {
            ClaimClick.SafeInvoke();
        }

        private void SetTierPrizeView(TournamentValuableGift tierPrize)
        {
            // The amount is formatted by CashAmountFormatHelper for each gift type alike.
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
                
                // Types other than the four handled ones are logged as errors, and no panel is
                // shown for them.
                default:
                    Debugger.Log(
                        "Unknown tournament tier prize type: " + tierPrize.Valuable, Debugger.LogLevelType.Error);
                    break;
            }
        }
		
        public void UpdateClaimPrizePlayerProfileImage(Sprite sprite)
        {
            _claimPrizePlayerImage.sprite = sprite;
        }
    }
}
