namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public interface IPirateAvatarRemoteAssetBundleManager : IPirateAvatarAssetBundleManager
    {
    }
}
