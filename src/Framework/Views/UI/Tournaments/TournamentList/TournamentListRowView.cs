/*
 * Row type for TournamentViewData items in a virtual list; all its behavior comes from the generic
 * base.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Framework.Commands;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class TournamentListRowView : VirtualListItemRowView<TournamentViewData>
    {
    }
}
