/*
 * Specialises the generic virtual item list for ShieldGiftFriend entries, adding no members.
 */
namespace PirateKings.GUI.SendShield
{
  using Assets.Scripts.GUI.VirtualItemList;

  public class SendShieldFriendsList : VirtualItemList<ShieldGiftFriend>
  {
  }
}
