/*
 * Controls the remove-friend confirmation popup. On enable it fills the view from the popup data
 * and listens for the yes button, the cancel button and the Android close-popup input; on disable
 * it detaches all three. Confirming removes the friend by the shown player's secret key, reports
 * the confirmation with the view data on the friends connector bus, and closes the popup. Cancel
 * and the Android input only close it.
 */
namespace PirateKings.Framework.Mediators.FriendsConnect
{
    public class RemoveFriendPopupMediator : BasePopupMediator<DataTypes.RemoveFriendPopupData>
    {
        [Inject]
        public Game.Events.IFriendsConnectorEventBus FriendsConnectorEventBus { get; set; }

        [Inject]
        public Views.FriendsConnect.RemoveFriendPopupView View { get; set; }

        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        [Inject]
        public Managers.Friends.IFriendsManager FriendsManager { get; set; }

        public RemoveFriendPopupMediator()
        {
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            View.InitializeView(PopupData.ViewData);
            SubscribeToViewEvents();
        }

        private void SubscribeToViewEvents()
        {
            // Each handler is removed before being added, so repeated enables never attach it
            // twice.
            View.YesButtonClicked -= ViewOnYesButtonClicked;
            View.YesButtonClicked += ViewOnYesButtonClicked;
            
            View.CancelButtonClicked -= ViewOnCancelButtonClicked;
            View.CancelButtonClicked += ViewOnCancelButtonClicked;

            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
            AndroidInputManager.OnClosePopup += AndroidInputManagerOnOnClosePopup;
        }

        private bool AndroidInputManagerOnOnClosePopup()
        {
            CloseView(View);
            return true;
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnsubscribeToViewEvents();
        }

        private void UnsubscribeToViewEvents()
        {
            View.YesButtonClicked -= ViewOnYesButtonClicked;
            View.CancelButtonClicked -= ViewOnCancelButtonClicked;
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnOnClosePopup;
        }

        private void ViewOnCancelButtonClicked()
        {
            CloseView(View);
        }

        private void ViewOnYesButtonClicked()
        {
            // PopupData.ViewData must carry the player, whose SecretKey identifies the friend to
            // remove.
            FriendsManager.RemoveFriend(PopupData.ViewData.SimplePlayer.SecretKey);
            FriendsConnectorEventBus.ReportRemovePlayerConfirmedClicked(PopupData.ViewData);
            CloseView(View);
        }
    }
}
