/*
 * Plays the animation for claimed tournament gifts, showing up to four gift icons and returning a
 * promise that settles when the animation finishes. Awake builds the lookup from gift type to
 * sprite and links the animator's end state to OnClaimAnimationEnd. PlayClaimTournamentPrizeEffect
 * fills the gift images, sets the animator parameter and trigger, and stores the promise that
 * OnClaimAnimationEnd later resolves. The three public sound methods each play one effect.
 */
using System.Collections.Generic;
using Experiments.PirateKings.Animation;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Helpers;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Framework.Views.Tournaments
{
    public class ClaimTournamentGiftsFxController : MonoBehaviour
    {
        /// <summary>
        /// Animator integer parameter that receives the number of gifts to show, from 1 to 4.
        /// </summary>
        private const string GIFTS_AMOUNT_PARAMETER_NAME = "gifts_amount";
        private const string CLAIM_TRIGGER_NAME = "claim";

        /// <summary>
        /// Animator state whose end is paired with OnClaimAnimationEnd, which resolves the pending
        /// promise.
        /// </summary>
        private const string CLAIM_ANIMATION_STATE_NAME = "claim_animation_end";

        [SerializeField] private Sprite _shieldSprite;
        [SerializeField] private Sprite _spinsSprite;
        [SerializeField] private Sprite _cashSprite;
        [SerializeField] private Sprite _dailyCoinSprite;

        [SerializeField] private Animator _animator;
        [SerializeField] private Image[] _giftsImage;
        /// <summary>
        /// Filled in Awake from the four serialized sprites; a gift type with no entry here makes
        /// the indexer throw.
        /// </summary>
        private IDictionary<GiftValuableType, Sprite> _giftTypeToSprite;

        private AnimatorEventTriggersController _animatorEventController;
        /// <summary>
        /// Created by each play call and resolved only by OnClaimAnimationEnd.
        /// </summary>
        private Promise _playAnimationPromise;

        private void Awake()
        {
            _giftTypeToSprite = new Dictionary<GiftValuableType, Sprite>
            {
                {GiftValuableType.Shield, _shieldSprite},
                {GiftValuableType.Spins, _spinsSprite},
                {GiftValuableType.Cash, _cashSprite},
                {GiftValuableType.SlotCoin, _dailyCoinSprite}
            };

            // The second argument is null; only the callback for the claim end state is supplied.
            var animatorDataArray = new[]
            {
                new AnimatorEventTriggerData(CLAIM_ANIMATION_STATE_NAME, null, OnClaimAnimationEnd)
            };

            _animatorEventController = new AnimatorEventTriggersController(_animator, animatorDataArray);
        }

        private void OnDestroy()
        {
            // The controller was built with the animator in Awake, so it is disposed together with
            // this component.
            _animatorEventController.Dispose();
        }

        public IPromise PlayClaimTournamentPrizeEffect(List<TournamentValuableGift> gifts)
        {
            // A null or empty list resolves at once, so the animator is never triggered.
            if (gifts == null || gifts.Count <= 0)
            {
                return Promise.Resolved();
            }

            // The count is capped at 4; with 6 gifts only gifts[0] to gifts[3] are drawn, and 4 is
            // passed to the animator. _giftsImage needs at least that many entries.
            var itemsToPlay = Mathf.Min(4, gifts.Count);
            for (var i = 0; i < itemsToPlay; i++)
            {
                var gift = gifts[i];
                _giftsImage[i].sprite = _giftTypeToSprite[gift.Valuable];
            }

            _playAnimationPromise = new Promise();

            // The gift count is set before the trigger fires, so the claim animation starts with
            // the right value.
            _animator.SetInteger(GIFTS_AMOUNT_PARAMETER_NAME, itemsToPlay);
            _animator.SetTrigger(CLAIM_TRIGGER_NAME);

            return _playAnimationPromise;
        }

        private void OnClaimAnimationEnd()
        {
            _playAnimationPromise.Resolve();
        }

        public void OnPrizesAppear()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasPrizesAppear);
        }
        
        public void OnPrizeBeginFlight()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasPrizeBeginFlight);
        }
        
        public void OnPrizesCameToGiftBox()
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ChristmasPrizesCameToGiftBox);
        }
    }
}
