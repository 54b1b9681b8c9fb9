/*
 * Shows game statistics from the popup's data and closes the popup either from the view's close
 * button or from a close request routed through the base class.
 */
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;

namespace PirateKings.Framework.Mediators
{
    public class StatisticsPopupMediator : BasePopupMediator<GameStatisticsData>
    {
        [Inject] public StatisticsPopupView View { get; set; }

        protected override void Initialize()
        {
            SubscribeOnViewEvents();

            // Statistics are applied only after the close handler is attached.
            View.ApplyStatistics(PopupData.GameStatistics);
        }

        protected override void Remove()
        {
            UnsubscribeFromViewEvents();
        }

        private void SubscribeOnViewEvents()
        {
            View.CloseClicked -= CloseButtonClick;
            View.CloseClicked += CloseButtonClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.CloseClicked -= CloseButtonClick;
        }

        /// <summary>
        /// Sends an outside close request down the same path as the close button.
        /// </summary>
        protected override void ClosePopupRequested()
        {
            CloseButtonClick();
        }

        private void CloseButtonClick()
        {
            CloseView(View);
        }
    }
}
