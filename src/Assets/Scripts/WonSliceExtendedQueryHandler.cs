using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves the wheel slice won by the last spin.
/// </summary>
public class WonSliceExtendedQueryHandler : ExtendedQueryHandler
{
    public override string Name { get { return "WonSlice"; } }

    public override ExtendedQueryResult[] GetResults()
    {
        var button = GameObject.FindObjectOfType<Button>();
        if (button == null || button.LastSpinResponse == null)
        {
            return new ExtendedQueryResult[0];
        }

        var extraData = new Dictionary<string, string>();
        extraData["SlotId"] = button.LastSpinResponse.SlotId.ToString();
        extraData["Multiplier"] = button.LastSpinResponse.Multiplier.ToString();
        return new[] { new ExtendedQueryResult(button.gameObject, extraData) };
    }
}
