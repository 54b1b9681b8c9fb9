/*
 * Relays friends-list view actions as events: a view calls a Report method with its row's view
 * data, and the bus raises the event of the same name through SafeInvoke. The delete-click and
 * confirmed-removal events carry MyMatiesViewData, while the Aye and Nay request events carry
 * MatiesRequestViewData.
 */
using MideRel.Extensions;
using PirateKings.Framework.Views.FriendsConnect;
using System;

namespace PirateKings.Game.Events
{
    public class FriendsConnectorEventBus : IFriendsConnectorEventBus
    {
        public event Action<MyMatiesViewData> MyMatiesListItemDeleteClicked;
        public event Action<MyMatiesViewData> RemovePlayerConfirmedClicked;
        public event Action<MatiesRequestViewData> RequestNayButtonClicked;
        public event Action<MatiesRequestViewData> RequestAyeButtonClicked;

        public void ReportMyMatiesListItemDeleteClicked(MyMatiesViewData data)
        {
            MyMatiesListItemDeleteClicked.SafeInvoke(data);
        }

        /// <summary>
        /// This is a separate event from the delete click, so reporting one never raises the other.
        /// </summary>
        public void ReportRemovePlayerConfirmedClicked(MyMatiesViewData data)
        {
            RemovePlayerConfirmedClicked.SafeInvoke(data);
        }

        public void ReportRequestNayButtonClicked(MatiesRequestViewData data)
        {
            RequestNayButtonClicked.SafeInvoke(data);
        }

        public void ReportRequestAyeButtonClicked(MatiesRequestViewData data)
        {
            RequestAyeButtonClicked.SafeInvoke(data);
        }
    }
}
