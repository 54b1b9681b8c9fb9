using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class GetSlotSpinsAmountResponse : BaseServerResponse
{
    public bool HasFreeSpin;
    public int SlotSpinTokens;
}
