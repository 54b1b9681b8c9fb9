/*
 * Asks the server to claim one gift by id. If the response is valid and the gift is found locally,
 * it marks the gift claimed, reports success on the gifting event bus, refreshes the on-screen
 * balances, logs analytics and releases the command. Any other outcome reports a failed claim with
 * null data and fails the command. Execute retains the command so it stays alive until the
 * server's callback arrives.
 */
#pragma warning disable 649
using Assets.Scripts.Managers;
using Assets.Scripts.Web_Service;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.Events;
using PirateKings.Managers.Gifting;
using strange.extensions.command.impl;
using HBCommands = PirateKings.Framework.Commands;

namespace PirateKings.Framework.Commands.Gifting
{
    public class ClaimGiftCommand : Command
    {
        [Inject]
        public CKMClient CkmClient { get; set; }
        
        [Inject]
        public IGiftingEventBus GiftingEvents { get; set; }
        
        [Inject]
        public IGiftingManager GiftingManager { get; set; }
        
        private readonly string _giftId;
        
        public ClaimGiftCommand(string giftId)
        {
            _giftId = giftId;
        }

        public override void Execute()
        {
            // HandleClaimGiftResponse is passed as the callback, and Retain keeps the command
            // alive until that callback ends it through Release or Fail.
            CkmClient.ClaimGift(_giftId, HandleClaimGiftResponse);
            Retain();
        }

        private void ClaimSuccess(global::Web_Service.ServerObjects.DataObjects.GiftData giftData)
        {
            GiftingEvents.ReportGiftClaimed(giftData, true);
            UpdatePlayerData(giftData);
            
            // The last argument is true only when the gift's source is a tournament.
            AnalyticsManager.LogGiftClaimed(
                giftData.GiftId, 
                giftData.Valuables, 
                giftData.From.PlayerId,
                giftData.Source == global::Web_Service.ServerObjects.DataObjects.GiftData.SourceType.Tournament);
            
            Release();
        }

        private void ClaimFailed()
        {
            GiftingEvents.ReportGiftClaimed(null, false);
            Fail();
        }

        /// <summary>
        /// Cash and spins are refreshed to the server's latest player image, while slot coins add
        /// the gift's own amount. A shield plays the chest-receipt effect whatever the amount, and
        /// valuable types not listed are skipped.
        /// </summary>
        private void UpdatePlayerData(global::Web_Service.ServerObjects.DataObjects.GiftData gift)
        {
            foreach (global::Web_Service.ServerObjects.DataObjects.ValuablesAmountData valuable in gift.Valuables)
            {
                switch (valuable.Valuable)
                {
                    case global::Web_Service.ServerObjects.DataObjects.GiftValuableType.Cash:
                        GUIManager.Instance.UpdateCash(
                            CkmClient.LatestPlayerImage.Cash
                            );

                        break;
                    
                    case global::Web_Service.ServerObjects.DataObjects.GiftValuableType.Spins:
                        SpinBar.Instance.UpdateSpinsBarVisual(
                            CkmClient.LatestPlayerImage.Spins
                            );
                        break;
                    
                    case global::Web_Service.ServerObjects.DataObjects.GiftValuableType.SlotCoin:
                        SlotMachine.Instance.AddCoins(valuable.Amount);
                        break;
                    
                    case global::Web_Service.ServerObjects.DataObjects.GiftValuableType.Shield:
                        WheelAnimationManager.Instance.Shield.OnRecivedFromWoodenChest();
                        break;
                }
            }
        }
        
        private void HandleClaimGiftResponse(ClaimGiftResponse response)
        {
            if (response.IsValid)
            {
                global::Web_Service.ServerObjects.DataObjects.GiftData giftData;
                // The lookup uses the id from the response, not _giftId. A miss counts as a failed
                // claim even though the server answered validly.
                bool thereIsResource = GiftingManager.TryGetGiftData(response.GiftId, out giftData);
                
                if (thereIsResource)
                {
                    // IsClaimed is set before ClaimSuccess reports the gift, so listeners see it
                    // as claimed.
                    giftData.IsClaimed = true;
                    ClaimSuccess(giftData);
                }
                else
                {
                    ClaimFailed();
                }
            }
            else
            {
                ClaimFailed();
            }
        }
    }
}
