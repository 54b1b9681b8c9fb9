/*
 * Row view that binds the generic virtual list row to GiftFriend items.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Managers.Gifting;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts {
    public class GiftFriendsListItemRowView : VirtualListItemRowView<GiftFriend> {
    }
}
