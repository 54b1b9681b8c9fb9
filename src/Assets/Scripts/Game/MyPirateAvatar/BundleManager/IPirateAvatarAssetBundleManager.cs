/*
 * Loads pirate avatar assets by avatar id and bundle version, hands each result package to a
 * callback and returns an int. The stand pose loader takes the icons bundle version; the character
 * prefab loader takes the character version. The local variant adds checks for preloadable avatars
 * and their versions.
 */
using System;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public interface IPirateAvatarAssetBundleManager
    {
        bool IsPirateAvatarIconsAssetsCached(string avatarId, int iconsBundleVersion);

        int LoadPirateAvatarIconsAssets(
            string avatarId,
            int iconsBundleVersion,
            Action<PirateAvatarIconsBundlePackage> callback);

        int LoadPirateAvatarStandPose(
            string avatarId,
            int iconsBundleVersion,
            Action<PirateAvatarStandPosePackage> callback);

        int LoadPirateAvatarCharacterPrefab(
            string avatarId,
            int characterBundleVersion,
            Action<PirateAvatarCharacterPrefabPackage> callback);
    }

    public interface IPirateAvatarLocalAssetBundleManager : IPirateAvatarAssetBundleManager
    {
        bool IsPreloadable(string avatarId);
        int GetVersionOfPreloadable(string avatarId);
    }
}
