/*
 * Wraps a friend as a selectable gift recipient. Selection raises SelectionChanged only on a real
 * change for a friend not yet sent to. The nested Comparer puts unsent friends first, ordered by
 * name, and IncludedInFilter matches search text inside the name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MideRel.Extensions;
using PirateKings.Framework.Filters;
using PirateKings.Managers.Gifting;

namespace PirateKings.Managers.Gifting
{
	public class GiftFriend : IFilterable
	{
		private bool _isSelected;

		public bool IsAlreadySentTo { get; set; }
		public string SecretKey { get { return PlayerData.SecretKey; } }
		public string Name { get { return PlayerData.Name; } }
		public SimplePlayer PlayerData { get; private set; }
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Friends already sent to cannot change selection, and setting the same value
				// raises no event.
				if (!IsAlreadySentTo && _isSelected != value)
				{
					_isSelected = value;
					SelectionChanged.SafeInvoke(this);
				}
			}
		}

		public event Action<GiftFriend> SelectionChanged;

		public GiftFriend(SimplePlayer player, bool isAlreadySentTo)
		{
			PlayerData = player;
			IsAlreadySentTo = isAlreadySentTo;
		}

		public override string ToString()
		{
			return string.Format("\n[GiftFriend]\nFriendData = {0}\nIsAlreadySentTo = {1}", PlayerData, IsAlreadySentTo);
		}

		public class Comparer : IComparer<GiftFriend>
		{
			public int Compare(GiftFriend left, GiftFriend right)
			{
				// Example: unsent "bob" sorts before sent "Alice"; two unsent friends compare by
				// name, ignoring case.
				if (left.IsAlreadySentTo == right.IsAlreadySentTo)
				{
					return string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
				}

				if (left.IsAlreadySentTo && !right.IsAlreadySentTo)
				{
					return 1;
				}

				return -1;
			}
		}

		public bool IncludedInFilter(string filter)
		{
			// Case-insensitive substring match under the invariant culture: filter "ann" matches
			// "Annabel".
			return CultureInfo.InvariantCulture.CompareInfo.IndexOf(Name, filter, CompareOptions.IgnoreCase) >= 0;
		}
	}
}
