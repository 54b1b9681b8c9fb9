/*
 * Plays sound effects in response to the player resources status bar's animation events.
 * OnRegister calls the base and then hooks the view's claim and failed-shield-claim events, and
 * OnRemove calls the base before removing both. A claim picks its sound from the claimed resource
 * type, while a failed shield claim always plays its own sound.
 */
using PirateKings.Framework.Views.Player;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Player
{
    public class PlayerResourcesStatusBarMediator : Mediator
    {
        [Inject] public AudioManager SoundManager { get; set; }
        [Inject] public PlayerResourcesStatusBarView View { get; set; }

        public PlayerResourcesStatusBarMediator()
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();

            SubscribeToViewEvents();
        }

        public override void OnRemove()
        {
            base.OnRemove();

            UnsubscribeFromViewEvents();
        }

        private void SubscribeToViewEvents()
        {
            // Removing before adding keeps each handler subscribed only once if registration
            // repeats.
            View.ClaimAnimationStart -= OnPlayerResourceClaimed;
            View.ClaimAnimationStart += OnPlayerResourceClaimed;
            View.CantClaimShieldAnimationStart -= OnCantClaimShieldAnimationStart;
            View.CantClaimShieldAnimationStart += OnCantClaimShieldAnimationStart;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.CantClaimShieldAnimationStart -= OnCantClaimShieldAnimationStart;
            View.ClaimAnimationStart -= OnPlayerResourceClaimed;
        }

        private void OnCantClaimShieldAnimationStart()
        {
            SoundManager.PlayFX(AudioManager.SoundFXType.CantClaimShieldGift);
        }

        /// <summary>
        /// Each listed resource type maps to its own claim sound; a type not listed plays nothing.
        /// </summary>
        private void OnPlayerResourceClaimed(PlayerResourceType claimedResource)
        {
            switch (claimedResource)
            {
                case PlayerResourceType.Cash:
                    SoundManager.PlayFX(AudioManager.SoundFXType.CashGiftClaimed);
                    break;
                case PlayerResourceType.Spins:
                    SoundManager.PlayFX(AudioManager.SoundFXType.SpinsGiftClaimed);
                    break;
                case PlayerResourceType.SlotMachineCoin:
                    SoundManager.PlayFX(AudioManager.SoundFXType.DailyCoinGiftClaimed);
                    break;
                case PlayerResourceType.Shield:
                    SoundManager.PlayFX(AudioManager.SoundFXType.ShieldGiftClaimed);
                    break;
                case PlayerResourceType.Star:
                    SoundManager.PlayFX(AudioManager.SoundFXType.StarGain);
                    break;
            }
        }
    }
}
