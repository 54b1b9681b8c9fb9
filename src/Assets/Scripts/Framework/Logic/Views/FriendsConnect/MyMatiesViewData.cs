/*
 * Wraps a SimplePlayer for the friends list and supplies a comparer that orders entries by player
 * name, ignoring case, with null entries placed after non-null ones.
 */
using System.Collections.Generic;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesViewData
    {
        public SimplePlayer SimplePlayer { get; private set; }

        public MyMatiesViewData(SimplePlayer simplePlayer) {
            SimplePlayer = simplePlayer;
        }

        public class MyMatiesViewDataComparer : IComparer<MyMatiesViewData>
        {
            public int Compare(MyMatiesViewData left, MyMatiesViewData right) {
                if (left == null) return 1;
                if (right == null) return -1;
                return string.Compare(left.SimplePlayer.Name, right.SimplePlayer.Name, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
