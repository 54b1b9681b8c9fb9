using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using MideRel;
using UnityEngine;

/// <summary>
/// A query handler that retrieves the player's cash, spins and shields, on the spin bar.
/// </summary>
public class ScoreExtendedQueryHandler : ExtendedQueryHandler
{
    public override string Name { get { return "Score"; } }

    public override ExtendedQueryResult[] GetResults()
    {
        var spinBar = GameObject.FindObjectOfType<SpinBar>();
        var ckmClient = JellyServiceLocator.CkmClient;
        if (spinBar == null || ckmClient == null || ckmClient.LatestPlayerImage == null)
        {
            return new ExtendedQueryResult[0];
        }

        var extraData = new Dictionary<string, string>();
        extraData["Cash"] = ckmClient.LatestPlayerImage.Cash.ToString();
        extraData["Spins"] = ckmClient.LatestPlayerImage.Spins.ToString();
        extraData["Shields"] = ckmClient.LatestPlayerImage.Shields.ToString();
        return new[] { new ExtendedQueryResult(spinBar.gameObject, extraData) };
    }
}
