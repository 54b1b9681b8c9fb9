/*
 * Binds the generic virtual list row view to ShieldGiftFriend items, adding no members.
 */
namespace PirateKings.GUI.SendShield
{
  using Assets.Scripts.GUI.VirtualItemList;

  public class SendShieldFriendListItemRowView : VirtualListItemRowView<ShieldGiftFriend>
  {
  }
}
