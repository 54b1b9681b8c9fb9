/*
 * Raises gifting events on request: each Report method forwards its arguments to the event of the
 * same name through SafeInvoke. Only GiftClaimed carries data, the gift and a success flag.
 */
using System;
using Web_Service.ServerObjects.DataObjects;
using MideRel.Extensions;

namespace PirateKings.Game.Events
{
    public class GiftingEventBus : IGiftingEventBus
    {
        public event Action<GiftData, bool> GiftClaimed;
        public event Action AttempToClaimForthShield;
        public event Action GiftsSentAndShouldGoToClaimScreen;
        public event Action GiftsScreenClosed;

        /// <summary>
        /// The success flag is passed through unchanged, so failed and successful claims arrive on
        /// the same event.
        /// </summary>
        public void ReportGiftClaimed(GiftData gift, bool success)
        {
            GiftClaimed.SafeInvoke(gift, success);
        }

        public void ReportAttempToClaimForthShield()
        {
            AttempToClaimForthShield.SafeInvoke();
        }

        public void ReportGiftsSentAndShouldGoToClaimScreen()
        {
            GiftsSentAndShouldGoToClaimScreen.SafeInvoke();
        }

        public void ReportGiftsScreenClosed()
        {
            GiftsScreenClosed.SafeInvoke();
        }
    }
}
