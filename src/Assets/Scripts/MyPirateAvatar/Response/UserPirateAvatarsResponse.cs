/*
 * Holds an array of user avatar records, null until set.
 */
namespace PirateKings.Game.MyPirateAvatar.Response
{
  public class UserPirateAvatarsResponse
  {
    #region Properties

    public UserPirateAvatar[] UserPirateAvatars { get; set; }

    #endregion
  }
}
