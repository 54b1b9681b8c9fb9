/*
 * Chest prize result that does not derive from BaseServerResponse, so it has no ErrorCode or
 * IsValid; Amount and BuyChestResponse may be null.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using JetBrains.Annotations;

public class ChestPrizeResponse
{
    public int PrizeType { get; set; }

    public long? Amount { get; set; }
    public long TotalReceived;

    [CanBeNull]
    public BuyPirateAvatarResponse BuyChestResponse { get; set; }
}
