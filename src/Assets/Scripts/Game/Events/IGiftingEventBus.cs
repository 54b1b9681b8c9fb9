/*
 * Event bus for gifting. Each event has a Report method of the same name, so the code that reports
 * a gift claim, a fourth-shield attempt or a gift screen change stays separate from its listeners.
 */
using System;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Game.Events
{
    public interface IGiftingEventBus
    {
        event Action<GiftData, bool> GiftClaimed;
        event Action AttempToClaimForthShield;
        event Action GiftsSentAndShouldGoToClaimScreen; //sendGifts popup closed and should go to claimGifts
        event Action GiftsScreenClosed;

        void ReportGiftClaimed(GiftData gift, bool success);
        void ReportAttempToClaimForthShield();
        void ReportGiftsSentAndShouldGoToClaimScreen();
        void ReportGiftsScreenClosed();
    }
}
