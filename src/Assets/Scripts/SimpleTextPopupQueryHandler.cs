using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves whether the simple text popup is open, and its text.
/// </summary>
public class SimpleTextPopupQueryHandler : ExtendedQueryHandler
{
    public override string Name { get { return "SimpleTextPopup"; } }

    public override ExtendedQueryResult[] GetResults()
    {
        var popup = GameObject.FindObjectOfType<SimpleTextPopup>();
        if (popup == null)
        {
            return new ExtendedQueryResult[0];
        }

        var extraData = new Dictionary<string, string>();
        extraData["IsOpen"] = popup.IsOpen.ToString();
        extraData["Text"] = popup.Text != null ? popup.Text.text : string.Empty;
        return new[] { new ExtendedQueryResult(popup.gameObject, extraData) };
    }
}
