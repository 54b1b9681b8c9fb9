using System.Collections.Generic;
using JaldeLia.TestingAutomation.Queries.Extended;
using PirateKings.GUI.Side_Menu.MessagePopups;
using UnityEngine;

/// <summary>
/// A query handler that retrieves whether the out of spins popup is open.
/// </summary>
public class OutOfSpinsMessagePopupQueryHandler : ExtendedQueryHandler
{
    public override string Name { get { return "OutOfSpinsMessagePopup"; } }

    public override ExtendedQueryResult[] GetResults()
    {
        var popup = GameObject.FindObjectOfType<OutOfSpinsMessagePopup>();
        if (popup == null)
        {
            return new ExtendedQueryResult[0];
        }

        var extraData = new Dictionary<string, string>();
        extraData["IsOpen"] = popup.IsOpen.ToString();
        return new[] { new ExtendedQueryResult(popup.gameObject, extraData) };
    }
}
