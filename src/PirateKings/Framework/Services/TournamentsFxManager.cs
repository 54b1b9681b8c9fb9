using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Views.Tournaments;
using PirateKings.Framework.DataTypes;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Services
{
    public class TournamentsFxManager : MonoBehaviour, ITournamentsFxManager
    {
        [SerializeField]
        private ClaimTournamentGiftsFxController _claimGiftsFxController;

        [SerializeField]
        private UpdateTournamentCounterFxController _counterFxController;

        [SerializeField]
        private Image _skullImage;

        public IPromise PlayClaimTournamentPrizeEffect(List<TournamentValuableGift> gifts)
        {
            return _claimGiftsFxController.PlayClaimTournamentPrizeEffect(gifts);
        }

        public IPromise PlayTournamentSkullToPointerEffect(int receivedPoints, TournamentVisualData visualData)
        {
            if (visualData != null)
            {
                _skullImage.sprite = visualData.PointsBigSprite;
            }
            return _counterFxController.TournamentSkullToPointerEffect(receivedPoints, new Promise());
        }
    }
}
