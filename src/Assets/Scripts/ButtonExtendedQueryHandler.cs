using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves the state of the spin button.
/// </summary>
public class ButtonExtendedQueryHandler : ExtendedQueryHandler
{
    public override string Name { get { return "Button"; } }

    public override ExtendedQueryResult[] GetResults()
    {
        var button = GameObject.FindObjectOfType<Button>();
        if (button == null)
        {
            return new ExtendedQueryResult[0];
        }

        var extraData = new Dictionary<string, string>();
        extraData["IsSpinning"] = button.IsSpinning.ToString();
        extraData["IsPressed"] = button.IsPressed.ToString();
        extraData["IsVisible"] = button.IsVisible.ToString();
        return new[] { new ExtendedQueryResult(button.gameObject, extraData) };
    }
}
