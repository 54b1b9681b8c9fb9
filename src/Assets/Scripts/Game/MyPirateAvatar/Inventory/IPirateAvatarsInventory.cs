/*
 * Holds the pirate avatars known to the game and the one the player uses; being
 * IEnumerable<PirateAvatar>, it can be iterated directly. InitializeInventory takes the remote and
 * local bundle provider configs, and LoadInventory takes the user's avatars. Each answers with a
 * PirateAvatarsInventoryCallResultType. Results such as InventoryIsNotInitialized and
 * InventoryAlreadyLoaded cover calls made before initialization or a second load.
 */
using System;
using System.Collections.Generic;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKings.Game.MyPirateAvatar.Response;

namespace PirateKings.Game.MyPirateAvatar.Inventory
{
    public interface IPirateAvatarsInventory : IEnumerable<PirateAvatar>
    {
        PirateAvatar CurrentPlayerAvatar { get; }
        
        bool IsInventoryLoaded { get; }
        
        PirateAvatar this[string avatarId]  { get; }

        PirateAvatar this[int index]  { get; }

        /// <summary>
        /// Returns a string-keyed map of the avatars in the given category, alongside the lookups
        /// by id and by position above.
        /// </summary>
        IDictionary<string, PirateAvatar> this[PirateAvatarCategoryType category]  { get; }
        
        int OwnedAvatarCount { get; }

        int PresentedInInventoryCount { get; }
        
        string DefaultPirateAvatarId { get; }

        PirateAvatar DefaultPirateAvatar { get; }
        
        PirateAvatarsInventoryCallResultType InitializeInventory(
            PirateAvatarRemoteAssetBundleProviderConfig remoteConfig,
            PirateAvatarLocalAssetBundleProviderConfig localConfig);
        PirateAvatar GetRandomAvatar();
        void LoadInventory(UserPirateAvatar[] avatars, Action<PirateAvatarsInventoryCallResultType> callResultCallback);
        /// <summary>
        /// By default the change is synced to the server and the call waits for its response; the
        /// optional callback reports the outcome.
        /// </summary>
        void SetCurrentPlayerAvatar(string avatarId,
            bool isServerSyncRequired = true,
            bool waitForServerResponse = true,
            bool isFromEnterName = false,
            Action<PirateAvatarsInventoryCallResultType> callResultCallback = null);
        
        bool IsAvatarExists(string avatarId);

        void AddNonPlayerAvatar(string avatarId, int bundleVersion = 1);
        
        void AddPlayerAvatar(string avatarId, string category, bool belongsToUser, int bundleVersion = 1);
        
        int GetMaxPositionForCategory(PirateAvatarCategoryType category);

        PirateAvatarCategoryType ConvertStringCategoryToEnum(string category);

        void CancelUnfinishedAssetRequests();
    }

    public enum PirateAvatarsInventoryCallResultType
    {
        Ok,
        InventoryIsNotInitialized,
        InventoryAlreadyLoaded,
        CantFindAvatarInInventory,
        ErrorUpdatingPlayerAvatarOnServer,
        ErrorDownloadingBundle,
        Canceled
    }
}
