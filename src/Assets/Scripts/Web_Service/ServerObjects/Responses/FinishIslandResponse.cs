/*
 * Response to finishing an island, with new shop prices, the previous island's economy, bet wheel
 * data and a repair price modifier.
 */
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using JetBrains.Annotations;
using PirateKings.Web_Service.ServerObjects.Wheel;

public class FinishIslandResponse : BaseServerResponse
{
    public IslandShopPrices NewIslandShopPrice;

    public CompletedIslandEconomy PreviousCompletedIslandEconomy;
    public BetWheelsData BetWheelsData;
    public float RepairItemPriceModifier;

    /// <summary>
    /// Stricter validity: an OK ErrorCode with BetWheelsData null still counts as invalid.
    /// </summary>
    public override bool IsValid => base.IsValid && BetWheelsData != null;
}
