/*
 * Virtual list of TournamentViewData items; it adds nothing to the generic VirtualItemList base it
 * inherits.
 */
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Framework.Views.FriendsConnect;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class TournamentListView : VirtualItemList<TournamentViewData>
    {
    }
}
