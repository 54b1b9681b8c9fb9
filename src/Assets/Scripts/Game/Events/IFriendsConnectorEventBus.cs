/*
 * Declares paired click events and Report methods for friend lists and friend requests. Each
 * Report method takes the same data type as the event with its name: MyMatiesViewData for deleting
 * or removing a listed player, MatiesRequestViewData for the nay and aye request buttons.
 */
using System;
using PirateKings.Framework.Views.FriendsConnect;

namespace PirateKings.Game.Events
{
    public interface IFriendsConnectorEventBus
    {
        event Action<MyMatiesViewData> MyMatiesListItemDeleteClicked;
        event Action<MyMatiesViewData> RemovePlayerConfirmedClicked;
        event Action<MatiesRequestViewData> RequestNayButtonClicked;
        event Action<MatiesRequestViewData> RequestAyeButtonClicked;

        void ReportMyMatiesListItemDeleteClicked(MyMatiesViewData data);

        void ReportRemovePlayerConfirmedClicked(MyMatiesViewData data);

        void ReportRequestNayButtonClicked(MatiesRequestViewData data);

        void ReportRequestAyeButtonClicked(MatiesRequestViewData data);
    }
}
