/*
 * Record for one avatar: id, level, ownership flag, version and position.
 */
namespace PirateKings.Game.MyPirateAvatar.Response
{
  public class UserPirateAvatar
  {
    public string Id;
    public string Level;
    public bool IsOwned;
    public int Version;
    public int Pos;
  }
}
