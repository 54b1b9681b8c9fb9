/*
 * Maps each wheel economy type to the sprite drawn for it, built once from serialized type/icon
 * pairs, and keeps the cash wheel campaign icon as a separate property. Lookups by method or
 * indexer return null for a type with no icon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
	public class WheelSegmentEconomyIcons
	{
		private readonly IDictionary<WheelEconomyType, Sprite> _economyTypeToIcon;

		public Sprite CashWheelCampaignIcon { get; private set; }

		public WheelSegmentEconomyIcons(WheelSegmentEconomyToIcon[] icons, Sprite cashWheelCampaignIcon)
		{
			CashWheelCampaignIcon = cashWheelCampaignIcon;
			_economyTypeToIcon = CreateIconsDictionary(icons);
		}

		private IDictionary<WheelEconomyType, Sprite> CreateIconsDictionary(WheelSegmentEconomyToIcon[] icons)
		{
			var facadesDict = new Dictionary<WheelEconomyType, Sprite>();

			foreach (var entry in icons)
			{
				var entryType = entry.EconomyType;
				var entryVisibilityFacade = entry.EconomyIcon;

				// When a type appears more than once, the first pair wins and later pairs are
				// skipped, instead of throwing as Dictionary.Add would.
				if (!facadesDict.ContainsKey(entryType))
				{
					facadesDict.Add(entryType, entryVisibilityFacade);
				}
			}

			return facadesDict;
		}

		public Sprite GetSpriteByEconomyType(WheelEconomyType type)
		{
			Sprite sprite;

			if (_economyTypeToIcon.TryGetValue(type, out sprite))
			{
				return sprite;
			}

			return null;
		}

		public Sprite this[WheelEconomyType type]
		{
			get
			{
				return GetSpriteByEconomyType(type);
			}
		}
	}
}
