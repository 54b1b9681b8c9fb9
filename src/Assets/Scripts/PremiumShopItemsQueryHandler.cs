using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using PirateKings.Assets.Scripts.GUI.Store;
using UnityEngine;

public partial class PremiumShopItemsQueryHandler
{
    private static readonly List<ExtraDataRequest> ItemDataRequests = new List<ExtraDataRequest>
    {
        new ExtraDataRequest("Item", null, typeof(PremiumStoreItemNew).FullName, "_item")
    };

    /// <inheritdoc />
    public override ExtendedQueryResult[] GetResults()
    {
        var results = new List<ExtendedQueryResult>();
        foreach (var item in GameObject.FindObjectsOfType<PremiumStoreItemNew>())
        {
            GetPremiumShopExtraData(item.gameObject, ItemDataRequests, results);
        }

        return results.ToArray();
    }
}
