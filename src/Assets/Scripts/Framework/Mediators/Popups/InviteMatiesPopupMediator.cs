/*
 * Mediates the invite-friends popup. OnEnabled subscribes to the view's four button events, locks
 * input to UGUI, shows the friends manager's share code and listens for the Android back button.
 * OnDisabled undoes each of these. The close button, the back button and base close requests all
 * end in CloseView. Share-my-code fetches a share link through a callback and, if it is non-empty,
 * logs it and shares a formatted message. Add-by-code opens another popup. The Facebook button
 * closes this popup, then either prompts a Facebook login or starts the invite popup coroutine.
 */
namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    using Framework.Mediators;
    using Framework.Views.Popups;
    using MideRel;
    using MideRel.ShareGame;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Framework.Mediators;
    using PirateKings.Framework.Services;
    using PirateKings.Managers.Analytics;
    using PirateKings.Managers.Friends;
    using PirateKings.GUI.Popups;
    using PirateKings.Input;
    using strange.extensions.mediation.impl;

    public class InviteMatiesPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        private const string SHARE_MY_CODE_MESSAGE_TITLE = "Pirate Kings";
        /// <summary>
        /// {0} receives the share link; for example, the link "abc" gives "Let’s be mateys: abc".
        /// </summary>
        private const string SHARE_MY_CODE_MESSAGE_BODY = "Let’s be mateys: {0}";

        /// <summary>
        /// Set in OnEnabled and released in OnDisabled, so each enable is paired with one lock.
        /// </summary>
        private global::PirateKings.Input.InputLockObject _inputLock;

        [Inject]
        public InviteMatiesPopupView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IShareGameManager ShareGameService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        public override void OnEnabled()
        {
            base.OnEnabled();
            this.RegisterToViewEvents();
            this._inputLock = this.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Invite Maties Popup", "Invite Maties Popup Show", false));
            this.SetShareCodeInView();
            this.AndroidInputManager.OnClosePopup += this.OnAndroidBackButtonClicked;
        }

        /// <summary>
        /// Returns true after requesting the close; the value goes back to whoever raises
        /// OnClosePopup.
        /// </summary>
        private bool OnAndroidBackButtonClicked()
        {
            this.ClosePopupRequested();
            return true;
        }

        protected override void ClosePopupRequested()
        {
            // Runs the base behaviour first, then closes the view the same way the close button
            // does.
            base.ClosePopupRequested();
            this.OnViewCloseClicked();
        }

        private void SetShareCodeInView()
        {
            this.View.SetShareCode(this.FriendsManager.ShareCode);
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            this.UnRegisterFromViewEvents();
            this.InputManager.UnlockInput(this._inputLock);
            this.AndroidInputManager.OnClosePopup -= this.OnAndroidBackButtonClicked;
        }

        private void UnRegisterFromViewEvents()
        {
            this.View.CloseClicked -= this.OnViewCloseClicked;
            this.View.FacebookButtonClicked -= this.OnFacebookInviteClicked;
            this.View.AddFriendByCodeClicked -= this.OnAddFriendByCode;
            this.View.ShareMyCodeClicked -= this.OnShareMyCodeClicked;
        }

        private void RegisterToViewEvents()
        {
            // Each event is removed before it is added, so repeated enables never stack duplicate
            // handlers.
            this.View.CloseClicked -= this.OnViewCloseClicked;
            this.View.CloseClicked += this.OnViewCloseClicked;
            this.View.FacebookButtonClicked -= this.OnFacebookInviteClicked;
            this.View.FacebookButtonClicked += this.OnFacebookInviteClicked;
            this.View.ShareMyCodeClicked -= this.OnShareMyCodeClicked;
            this.View.ShareMyCodeClicked += this.OnShareMyCodeClicked;
            this.View.AddFriendByCodeClicked -= this.OnAddFriendByCode;
            this.View.AddFriendByCodeClicked += this.OnAddFriendByCode;
        }

        private void OnShareMyCodeClicked(ShareMyCodeButtonType buttonType)
        {
            // The lambda captures buttonType, so the callback that arrives later still knows which
            // share button was pressed.
            this.FriendsManager.GetShareLink(shareLink => OnShareLinkReceived(shareLink, buttonType));
        }

        private void OnShareLinkReceived(string shareLink, ShareMyCodeButtonType buttonType)
        {
            // A null or empty link ends the flow silently: nothing is logged and nothing is
            // shared.
            if (!string.IsNullOrEmpty(shareLink))
            {
                AnalyticsManager.LogShareMyCodeClicked(shareLink, buttonType);
                this.ShareGameService.ShareMessage(SHARE_MY_CODE_MESSAGE_TITLE, string.Format(SHARE_MY_CODE_MESSAGE_BODY, shareLink));
            }
        }

        private void OnAddFriendByCode()
        {
            // Opens the code-entry popup on top without closing this one.
            this.PopupManager.ShowPopup(PopupNamesType.InsertFriendCode);
        }

        private void OnFacebookInviteClicked()
        {
            // This popup is closed before the login check, so it closes on both branches.
            this.CloseView(this.View);
            if (!MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                // When the player is not logged in, the Facebook connect prompt is shown instead,
                // and the invite popup is not opened.
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Invite, PopupTrigger.MenuInvite);
                return;
            }

            // InvitePopup.Show is an iterator, so it runs as a Unity coroutine started on this
            // mediator.
            StartCoroutine(JellySingletonHolder<InvitePopup, InvitePopup>.Instance.Show(AnalyticsManager.ExtraData.Maties, true, PopupTrigger.MenuInvite));
        }

        private void OnViewCloseClicked()
        {
            this.CloseView(this.View);
        }
    }
}
