/*
 * Drives the My Pirate feature. BootstrapFeature takes the user's current avatar id and owned
 * avatars, then calls endCallback. The chest-buying state, the credit balance and BuyAvatar cover
 * purchasing, with BuyAvatar returning its response through a callback.
 */
using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public interface IMyPirateAvatarController
    {
        event Action PirateSettingsLoaded;
        
        BuyChestButton ChestButtonData { get; }
        bool CanBuyChest { get; }
        long PirateCreditsAmount { get; }

        void LoadMyPirateSettingsPromoAssets(GetAvailablePirateAvatarsListResponse response);

        void BootstrapFeature(
	        string userPirateAvatarId,
            UserPirateAvatar[] avatars,
            Action endCallback);

        void BuyAvatar(Action<BuyPirateAvatarResponse> callback);
    }
}
