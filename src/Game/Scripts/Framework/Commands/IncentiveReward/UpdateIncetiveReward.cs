/*
 * Refreshes game visuals after a chest prize is awarded: Execute branches on the injected signal's
 * PrizeType and calls the matching singleton. Slot coins use the signal's Amount, while cash and
 * spins are read from the client's latest player image, so they show whatever that image holds
 * when the command runs.
 */
using MideRel;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using strange.extensions.command.impl;

namespace PirateKings.Framework.Commands.IncentiveReward
{

    public class UpdateIncetiveRewardCommand : Command
    {
        [Inject]
        public IPirateKingsConfigurationManager Config { get; set; }
        [Inject]
		public CKMClient CkmClient { get; set; }
        /// <summary>
        /// Only PrizeType and Amount are read from this signal; the command never dispatches it.
        /// </summary>
        [Inject]
		public UpdateIncetiveRewardSignal UpdateIncetiveReward { get; set; }

        public UpdateIncetiveRewardCommand()
        {
        }
        

        public override void Execute()
        {
            PostRewardAction();
        }

        private void PostRewardAction()
        {
            switch (UpdateIncetiveReward.PrizeType)
            {
                case ChestsTriggerController.ChestPrizeType.Shields:
                    // Shields pass no amount; the shield handler is only notified.
                    JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.Shield.OnRecivedFromWoodenChest();

                    break;
                case ChestsTriggerController.ChestPrizeType.SlotCoins:
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowDailyBonusNavButton();
                    // Amount is cast to int before adding, so a fractional value such as 12.7
                    // would become 12.
                    JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins((int)UpdateIncetiveReward.Amount);
                    break;
                case ChestsTriggerController.ChestPrizeType.Cash:
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, true, false);
                    break;
                case ChestsTriggerController.ChestPrizeType.Spins:
                    JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
                    break;
                case ChestsTriggerController.ChestPrizeType.Stars:
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateStars();
                    break;
                // Any other prize type only logs; nothing is updated and no exception is thrown.
                default:
                    UnityEngine.Debug.Log("Not valid chest prize");
                    break;
            }
        }
    }
}
