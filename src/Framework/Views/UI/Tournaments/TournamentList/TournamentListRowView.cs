using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Framework.Commands;
using PirateKings.Framework.Managers;
using PirateKings.Framework.Utils;
using PirateKings.Framework.Utils.Input;
using PirateKings.Framework.Views.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class TournamentListRowView : VirtualListItemRowView<TournamentViewData>
    {
    }
}
