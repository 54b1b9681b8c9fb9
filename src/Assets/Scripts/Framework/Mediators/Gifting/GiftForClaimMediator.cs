/*
 * Controls a single claimable gift item. On register it fills the view from the gift the view
 * carries (sender, status, valuable style, amount and picture) and starts the item's expiry timer.
 * A claim click either reports a blocked fourth-shield claim, or switches the view to waiting and
 * asks the gifting manager to claim the gift by id. The gifting bus then reports claim results for
 * all gifts, and this item reacts only to its own id. An expiry from the view switches the item to
 * its expired state.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

using PirateKings.Assets.Scripts.Framework.Helpers;
using Web_Service.ServerObjects.DataObjects;


namespace PirateKings.Assets.Scripts.Framework.Mediators.Gifting
{
    public class GiftForClaimMediator:Mediator
    {
        /// <summary>
        /// Shield cap: a shield gift cannot be claimed while the player already holds exactly this
        /// many shields.
        /// </summary>
        private const int MAX_SHIELDS_COUNT = 3;
        /// <summary>
        /// Sender name shown for gifts whose source is a tournament.
        /// </summary>
        private const string TOURNAMENT_PRIZE_LABEL = "Tournament Prize";
        
        private Vector2 _defaultPivot = new Vector2(.5f, .5f);

        [Inject]
        public AudioManager SoundManager { get; set; }

        /// <summary>
        /// Read live from the client's latest player image on every access rather than cached.
        /// </summary>
        private int CurrentShieldsCount { get { return CkmClient.LatestPlayerImage.Shields; } }

        [Inject]
        public PirateKings.Game.Events.IGiftingEventBus GiftingEvents { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public PirateKings.Framework.Services.ICoroutineService CoroutineService { get; set; }

        [Inject]
        public PirateKings.Managers.Gifting.IGiftingManager GiftingManager { get; set; }

        [Inject]
        public PirateKingsFacebook FacebookManager { get; set; }

        [Inject]
        public Views.Gifting.GiftForClaimView View { get; set; }

        [Inject]
        public PirateKings.Managers.Friends.IFriendsManager FriendsManager { get; set; }

        [Inject]
        public PirateKings.Framework.Services.ITournamentsService TournamentsService { get; set; }

        [Inject]
        public PirateKings.Game.MyPirateAvatar.Inventory.IPirateAvatarsInventory AvatarsInventory { get; set; }

        public GiftForClaimMediator()
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();

            SubscribeToGiftingEvents();
            SubscribeToViewEvents();

            // Runs after subscribing. It fills the view from View.SourceGiftData, which must
            // already be set when the mediator registers.
            InitializeView(View.SourceGiftData);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            UnsubscribeFromGiftingEvents();
            UnsibscribeFromViewEvents();
        }

        private void SubscribeToGiftingEvents()
        {
            GiftingEvents.GiftClaimed -= OnGiftClaimed;
			GiftingEvents.GiftClaimed += OnGiftClaimed;
        }

        private void UnsubscribeFromGiftingEvents()
        {
            GiftingEvents.GiftClaimed -= OnGiftClaimed;
        }

        private void SubscribeToViewEvents()
        {
            View.ClaimClicked -= OnClaimClicked;
            View.ClaimClicked += OnClaimClicked;

            View.GiftExpired -= OnGiftExpired;
            View.GiftExpired += OnGiftExpired;
        }



        private void UnsibscribeFromViewEvents()
        {
            View.ClaimClicked -= OnClaimClicked;
            View.GiftExpired -= OnGiftExpired;
        }

        private void InitializeView(GiftData gift)
        {
            // Only the first valuable is displayed, so the gift needs at least one entry in
            // Valuables.
            ValuablesAmountData valuablesAmount = gift.Valuables[0];
            SetSenderName(gift);
            View.SetStatus(gift.Status);
            View.SetBackgroundColor(valuablesAmount.Valuable);
            View.SetValuableIcon(valuablesAmount.Valuable);
            View.SetValuableFontAndMaterial(valuablesAmount.Valuable);

            // Cash amounts go through the KM amount formatter. Every other valuable shows its
            // plain integer amount.
            if (valuablesAmount.Valuable == GiftValuableType.Cash)
                View.SetAmount(CashAmountFormatHelper.GetStringForAmountKM(valuablesAmount.Amount));
            else
                View.SetAmount(valuablesAmount.Amount.ToString());
            
            SetProfilePicture(gift);
            View.StartExpirationTimer(gift.ExpiresInSecs);
        }

        private void SetSenderName(GiftData gift)
        {
            string senderName;
            
            switch (gift.Source)
            {
                case GiftData.SourceType.Player:
                    // Player gifts look up the sender among friends by player id. If the sender is
                    // not a friend, the raw PlayerId is shown instead.
                    SimplePlayer friend = FriendsManager.GetFriendBySecretKey(gift.From.PlayerId);
                    senderName = friend != null ? friend.Name : gift.From.PlayerId;
                    break;
                case GiftData.SourceType.Tournament:
                    senderName = TOURNAMENT_PRIZE_LABEL;
                    break;
                // Any other source falls back to showing the PlayerId.
                default:
                    senderName = gift.From.PlayerId;
                    break;
            }

            View.SetSenderName(senderName);
        }

        private void SetProfilePicture(GiftData gift)
        {
            switch (gift.Source)
            {
                case GiftData.SourceType.Player:
                    SetFriendPicture(gift.From);
                    break;
                case GiftData.SourceType.Tournament:
                    View.SetSystemTournamentPicture();
                    break;
                default:
                    View.SetSystemProfilePicture();
                    break;
            }
        }

        /// <summary>
        /// Chooses the picture in three cases. A friend with a non-zero FBID gets the Facebook
        /// image for that id as a string, a friend with FBID 0 gets their pirate avatar, and a
        /// sender not found among friends gets the inventory's default avatar. In each case the
        /// sprite is set from the loader's callback.
        /// </summary>
        private void SetFriendPicture(GiftPlayer friend)
        {
            SimplePlayer player = FriendsManager.GetFriendBySecretKey(friend.PlayerId);
            if (player != null)
            {
                if (player.FBID != 0)
				{
					PirateKings.Utils.ProfileImageHelper.GetFacebookProfileImage(player.FBID.ToString(), (sprite, str) =>
                    {
                        View.SetProfilePicture(sprite);
                    });
				}
				else
                {
					PirateKings.Utils.ProfileImageHelper.GetPlayerAvatar(player.PirateAvatar, (sprite) =>
                    {
                        View.SetProfilePicture(sprite);
                    });
                }
            }
            else
            {
                PirateKings.Utils.ProfileImageHelper.GetPlayerAvatar(AvatarsInventory.DefaultPirateAvatarId, (sprite) =>
                {
                    View.SetProfilePicture(sprite);
                });
            }
        }

        private void OnClaimClicked()
        {
            GiftData sourceGiftData = View.SourceGiftData;
            ValuablesAmountData valuables = sourceGiftData.Valuables[0];
            // Example: a Shield gift with CurrentShieldsCount 3 is blocked, while with 2 it
            // proceeds. Non-shield gifts are never blocked here.
            bool claimingShieldAndMaxShieldsReached = valuables.Valuable == GiftValuableType.Shield && CurrentShieldsCount == MAX_SHIELDS_COUNT;
            if (claimingShieldAndMaxShieldsReached)
            {
                // Reports the blocked attempt on the gifting bus and returns before any sound,
                // view change or claim request.
                GiftingEvents.ReportAttempToClaimForthShield();
                return;
            }

            SoundManager.PlayFX(AudioManager.SoundFXType.UIClick);
            // The view switches to waiting before the request is sent. The result arrives later
            // through OnGiftClaimed.
            View.SwitchToWaitingForClaimView();
            GiftingManager.ClaimGift(View.SourceGiftData.GiftId);
        }

        private void OnGiftClaimed(GiftData gift, bool success)
        {
            if (gift == null)
                return;
            
            // GiftClaimed is raised for any gift, so results for other items are ignored by
            // comparing gift ids.
            if (!gift.GiftId.Equals(View.SourceGiftData.GiftId))
                return;

            // On failure, no view change is made here.
            if (success)
            {
                View.SwitchToClaimedView();
            }
        }

        private void OnGiftExpired()
        {
            View.SwitchToExpiredView();
        }
    }
}
