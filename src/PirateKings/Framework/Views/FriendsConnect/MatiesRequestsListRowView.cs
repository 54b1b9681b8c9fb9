using PirateKings.Assets.Scripts.GUI.VirtualItemList;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestsListRowView : VirtualListItemRowView<MatiesRequestViewData> { }
}
