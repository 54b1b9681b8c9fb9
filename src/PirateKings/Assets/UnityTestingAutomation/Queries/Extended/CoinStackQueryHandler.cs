using System.Collections.Generic;
using System.Reflection;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves data about the <see cref="CoinStacks"/> class.
/// </summary>
public class CoinStackQueryHandler : ExtendedQueryHandler
{
    /// <summary>
    /// A flag to be used for retrieving private variables.
    /// </summary>
    private const BindingFlags BINDING_FLAGS_FIELD = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <inheritdoc />
    public override string Name { get { return "CoinStack"; } }

    /// <inheritdoc />
    public override ExtendedQueryResult[] GetResults()
    {
        var item = GameObject.FindObjectOfType<CoinStacks>();
        var extendedResults = item == null ? new ExtendedQueryResult[0] : GetShopItemsExtraData(item);
        return extendedResults;
    }

    /// <summary>
    /// Retrieves additional data from the <see cref="CoinStacks"/> class.
    /// </summary>
    /// <param name="coinStacks">The coin stacks</param>
    /// <returns>An array of <see cref="ExtendedQueryResult"/>.</returns>
    private ExtendedQueryResult[] GetShopItemsExtraData(CoinStacks coinStacks)
    {
        var extraData = new Dictionary<string, string>();
        var coinStackSize = GetCoinStackSize(coinStacks);
        if (coinStackSize != -1)
        {
            extraData["CoinStackSize"] = coinStackSize.ToString();
        }

        var extendedResult = new ExtendedQueryResult(coinStacks.gameObject, extraData);
        return new[] { extendedResult };
    }

    /// <summary>
    /// Retrieves the coin stack size.
    /// </summary>
    /// <param name="coinStacks">The coin stack</param>
    /// <returns><see cref="int"/></returns>
    private int GetCoinStackSize(CoinStacks coinStacks)
    {
        var coinStackSize = -1;
        var coinStackField = typeof(CoinStacks).GetField("_coins", BINDING_FLAGS_FIELD);
        var coinStackFieldValue = coinStackField?.GetValue(coinStacks);
        if (coinStackFieldValue is Coin[])
        {
            coinStackSize = (coinStackFieldValue as Coin[]).Length;
        }

        return coinStackSize;
    }
}
