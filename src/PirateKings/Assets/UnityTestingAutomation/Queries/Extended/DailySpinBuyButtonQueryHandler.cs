using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves data about the Daily Spin Buy button.
/// </summary>
public class DailySpinBuyButtonQueryHandler : ExtendedQueryHandler
{
    /// <inheritdoc />
    public override string Name { get { return "DailySpinBuyButton"; } }

    /// <inheritdoc />
    public override ExtendedQueryResult[] GetResults()
    {
        var item = GameObject.FindObjectOfType<DynamicButton>();
        var extendedResults = item == null ? new ExtendedQueryResult[0] : GetShopItemsExtraData(item);
        return extendedResults;
    }

    /// <summary>
    /// Retrieves additional data from the Daily Spin Buy button.
    /// </summary>
    /// <param name="dailySpinBuyButto">The Daily Spin Buy button.</param>
    /// <returns>An array of <see cref="ExtendedQueryResult"/>.</returns>
    private ExtendedQueryResult[] GetShopItemsExtraData(DynamicButton dailySpinBuyButto)
    {
        var extraData = new Dictionary<string, string>();
        extraData["Text"] = dailySpinBuyButto.Text.text;
        var extendedResult = new ExtendedQueryResult(dailySpinBuyButto.gameObject, extraData);
        return new[] { extendedResult };
    }
}
