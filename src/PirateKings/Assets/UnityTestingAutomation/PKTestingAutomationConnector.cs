/*
 * Connects the scene to the automation query engine and adds this game's extended query handlers
 * to it. Start registers nine handlers and then calls the base start-up. Two debug hooks each
 * query one object and log its screen position: OnClick looks it up by short name, and Update
 * looks it up by guid when space is pressed.
 */
using JaldeLia.TestingAutomation;
using JaldeLia.TestingAutomation.Queries;
using UnityEngine;

/// <summary>
/// An overridden version from a base version class to make sure the connection works on all platforms.
/// </summary>
public class PKTestingAutomationConnector : TestingAutomationConnector
{
    /// <summary>
    /// Register extended query handlers.
    /// </summary>
    protected override void Start()
    {
        _queryEngine.RegisterExtendedQueryHandler(new WonSliceExtendedQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new ScoreExtendedQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new ButtonExtendedQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new OutOfSpinsMessagePopupQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new SimpleTextPopupQueryHandler());
		_queryEngine.RegisterExtendedQueryHandler(new ShopItemsQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new PremiumShopItemsQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new DailySpinBuyButtonQueryHandler());
        _queryEngine.RegisterExtendedQueryHandler(new CoinStackQueryHandler());
        // Runs after the registrations, so the engine already holds every handler above when the
        // base start-up runs.
        base.Start();
    }

    /// <summary>
    /// Used for debugging from within Unity.
    /// </summary>
    public void OnClick()
    {
        var sizeAnimPath = "OpenSideMenuButton";
        var queryResults = _queryEngine.Query(new QueryRequest() { QueryType = QueryType.ByShorName, QueryString = sizeAnimPath });
        // Expects the query to match at least one object and reads only the first match, taking X
        // from index 0 and Y from index 1.
        Debugger.Log(string.Format("X: {0}, Y: {1}", queryResults.Results[0].ScreenPosition[0], queryResults.Results[0].ScreenPosition[1]));
    }

    /// <summary>
    /// Used for debugging from within Unity
    /// </summary>
    protected void Update()
    {
        var componentsWithMemberArray = new string[][]{ new string[] { "Amount", "Left Anchor/Amount", "exSpriteFont", "text_" } };

        // GetKeyDown is true only in the frame the key goes down, so holding space runs the query
        // once.
        if (Input.GetKeyDown("space"))
        {
            var sizeAnimPath = "65ab47a0-8f1c-4f3b-92b8-6c6adbae7f39";
            // Matches by guid, whereas OnClick matches by short name.
            var queryResults = _queryEngine.Query(new QueryRequest() { QueryType = QueryType.ByGuid, QueryString = sizeAnimPath });
            Debugger.Log(string.Format("X: {0}, Y: {1}", queryResults.Results[0].ScreenPosition[0], queryResults.Results[0].ScreenPosition[1]));

        }
    }
}
