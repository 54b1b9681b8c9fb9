using System.Collections.Generic;
using System.Reflection;
using JaldeLia.TestingAutomation.Queries.Extended;
using PirateKings.Assets.Scripts.GUI.IslandShop;
using UnityEngine;

/// <summary>
/// A query handler that retrieves data about the town shop items.
/// </summary>
public class ShopItemsQueryHandler : ExtendedQueryHandler
{
    /// <summary>
    /// A flag to be used for retrieving private variables.
    /// </summary>
    private const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <inheritdoc />
    public override string Name { get { return "ShopItems"; } }

    /// <inheritdoc />
    public override ExtendedQueryResult[] GetResults()
    {
        var shopItems = GameObject.FindObjectsOfType<IslandShopItem>();
        var extendedResults = shopItems == null ? new ExtendedQueryResult[0] : GetShopItemsExtraData(shopItems);
        return extendedResults;
    }

    /// <summary>
    /// Grab the city shop items extra data inorder to display it on the query results.
    /// </summary>
    /// <param name="shopItems">The shop items.</param>
    /// <returns>An array of <see cref="ExtendedQueryResult"/>.</returns>
    private ExtendedQueryResult[] GetShopItemsExtraData(IslandShopItem[] shopItems)
    {
        var extendedResults = new List<ExtendedQueryResult>();
        foreach (var shopItem in shopItems)
        {
            var extraData = new Dictionary<string, string>();
            extraData["ItemType"] = shopItem.IslandItemType.ToString();
            extraData["price"] = shopItem.transform.Find("Price").gameObject.GetComponent<exSpriteFont>().text;
            extraData["SpecialText"] = shopItem.transform.Find("Special Text").gameObject.GetComponent<exSpriteFont>().text;
            extraData["ItemState"] = GetItemStateFieldValue(shopItem);
            extraData["VMarker"] = shopItem.transform.Find("VMarker").gameObject.activeSelf ? "active" : "not active";
            extendedResults.Add(new ExtendedQueryResult(shopItem.gameObject, extraData));
        }

        return extendedResults.ToArray();
    }

    /// <summary>
    /// Retrieves the value of the implemented state's private field (_currentState).
    /// </summary>
    /// <param name="shopItem">The shop item.</param>
    /// <returns><see cref="string"/></returns>
    private string GetItemStateFieldValue(IslandShopItem shopItem)
    {
        var stateField = typeof(IslandShopItem).GetField("_currentState", BINDING_FLAGS);
        var stateFieldValue = stateField?.GetValue(shopItem).ToString();
        return stateFieldValue;
    }
}
