/*
 * Sets up the player's own avatar feature from server data. LoadMyPirateSettingsPromoAssets stores
 * the chest-purchase promo data, notifies listeners and then requests three textures from the file
 * cache. BootstrapFeature loads the inventory, picks the saved avatar or the default, preloads
 * that avatar's icons and then makes it current before calling endCallback. BuyAvatar passes the
 * server's purchase response first to the caller and then to the gameplay event bus.
 */
using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.Response;
using MideRel;
using MideRel.Extensions;
using PirateKings.Managers.Caching;

namespace PirateKings.Game.MyPirateAvatar.Controllers {

    public class MyPirateAvatarController : IMyPirateAvatarController {

        public event Action PirateSettingsLoaded;

        public BuyChestButton ChestButtonData {
            get;
            private set;
        }

        public bool CanBuyChest {
            get;
            private set;
        }

        public long PirateCreditsAmount {
            get;
            private set;
        }

        public void LoadMyPirateSettingsPromoAssets(GetAvailablePirateAvatarsListResponse response) {
            CanBuyChest = response.CanBuyChest;
            ChestButtonData = response.BuyChestButton;
            PirateCreditsAmount = response.PirateCreditsAmount;

            // Listeners run before the texture requests below start, so they can read the
            // properties just set but cannot rely on the textures yet.
            PirateSettingsLoaded.SafeInvoke();

            IFileCacheManager fileCacheManager = JellyServiceLocator.FileCacheManager;

            // No result callbacks are passed, so nothing here waits on these three requests.
            fileCacheManager.GetTexture(ChestButtonData.BannerUrl, null, 5f, null);
            fileCacheManager.GetTexture(ChestButtonData.BgUrl, null, 5f, null);
            fileCacheManager.GetTexture(ChestButtonData.BtnUrl, null, 5f, null);
        }

        public void BootstrapFeature(string userPirateAvatarId, UserPirateAvatar[] avatars,
            Action endCallback) {
            JellyServiceLocator.PirateAvatarsInventory.LoadInventory(avatars, result => {
                // An id the inventory does not know, for which the indexer gives null, is replaced
                // by the default id and avatar.
                PirateAvatar currentAvatar = JellyServiceLocator.PirateAvatarsInventory[userPirateAvatarId];

                if (currentAvatar == null) {
                    userPirateAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
                    currentAvatar = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar;
                }

                // If the icons load, the saved or chosen avatar is set without telling the server.
                // Any other result switches to the default avatar and sends the change to the
                // server. In both cases waitForResponse is false.
                PreloadCurrentPlayerAvatarIconsAssets(currentAvatar, (iconsLoaded) => {

                    if (PirateAvatarsInventoryCallResultType.Ok == iconsLoaded) {
                        SetCurrentPlayerAvatar(result, userPirateAvatarId, endCallback, false, false); //we dont want to send check same avatar on a server side.
                    } else {
                        userPirateAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
                        currentAvatar = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar;
                        SetCurrentPlayerAvatar(result, userPirateAvatarId, endCallback, true, false);
                    }
                });
            });
        }

        public void BuyAvatar(Action<BuyPirateAvatarResponse> callback) {
            var api = JellyServiceLocator.CkmClient;
            api.BuyPirateAvatar(
            (response) => {
                callback.SafeInvoke(response);
                // The caller sees the response before the gameplay event bus reports the purchase.
                JellyServiceLocator.GameplayEventBus.ReportPirateAvatarBought(response);
            });
        }

        private void PreloadCurrentPlayerAvatarIconsAssets(PirateAvatar currentAvatar,
            Action<PirateAvatarsInventoryCallResultType> resultCallback) {

            // The loaded icons are discarded; only the result type is passed on.
            currentAvatar.GetIconsVisualDataAsync((callResult, icons) => {
                resultCallback.SafeInvoke(callResult);
            }, null);
        }

        private void SetCurrentPlayerAvatar(PirateAvatarsInventoryCallResultType loadingResult,
            string userPirateAvatarId, Action endCallback, bool sendToServer, bool waitForResponse) {

            // endCallback runs from the inventory's completion callback, whatever result it
            // reports.
            JellyServiceLocator.PirateAvatarsInventory.SetCurrentPlayerAvatar(userPirateAvatarId, sendToServer, waitForResponse, false, (res) => {
                endCallback.SafeInvoke();
            });
        }
    }
}
