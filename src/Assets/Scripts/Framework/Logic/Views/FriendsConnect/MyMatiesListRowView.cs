/*
 * Row view type bound to MyMatiesViewData for the virtual list.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesListRowView : VirtualListItemRowView<MyMatiesViewData>
    {

    }
}
