/*
 * Virtual item list specialised to show MyMatiesViewData entries.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using UnityEngine;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesListView : VirtualItemList<MyMatiesViewData> { }
}
