/*
 * Maps popup names to prefab data. Awake copies the inspector list into a dictionary, and lookups
 * then go through that dictionary.
 */
using System.Collections.Generic;
using PirateKings.Framework.DataTypes;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	public class PopupPrefabsHolder : MonoBehaviour
	{
		[SerializeField]
		private List<PopupNameTypeToPrefab> _popupNameToPrefabs;

		private IDictionary<PopupNamesType, PopupNameTypeToPrefab> _popupNameToPrefabsCache;

		public void Awake()
		{
			_popupNameToPrefabsCache = CachePopupNamesToPrefabs();
		}

		private IDictionary<PopupNamesType, PopupNameTypeToPrefab> CachePopupNamesToPrefabs()
		{
			var toReturn = new Dictionary<PopupNamesType, PopupNameTypeToPrefab>();

			if (_popupNameToPrefabs != null)
			{
				foreach (var popupNameToPrefab in _popupNameToPrefabs)
				{
					// A duplicate PopupName in the list makes Dictionary.Add throw inside Awake.
					toReturn.Add(popupNameToPrefab.PopupName, popupNameToPrefab);
				}
			}
			
			return toReturn;
		}

		/// <summary>
		/// An unknown name returns the default value rather than throwing. Calling this before
		/// Awake fails because the cache is still null.
		/// </summary>
		public PopupNameTypeToPrefab GetPopupIntantiateData(PopupNamesType popupName)
		{
			PopupNameTypeToPrefab toReturn;
			_popupNameToPrefabsCache.TryGetValue(popupName, out toReturn);

			return toReturn;
		}
	}
}
