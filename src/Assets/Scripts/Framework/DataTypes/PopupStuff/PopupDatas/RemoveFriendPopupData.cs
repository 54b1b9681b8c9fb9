/*
 * Popup payload holding one MyMatiesViewData, fixed at construction, with base popup defaults
 * otherwise.
 */
using PirateKings.Framework.Views.FriendsConnect;

namespace PirateKings.Framework.DataTypes
{
    public class RemoveFriendPopupData : PopupData
    {
        public MyMatiesViewData ViewData { get; private set; }

        public RemoveFriendPopupData(MyMatiesViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
