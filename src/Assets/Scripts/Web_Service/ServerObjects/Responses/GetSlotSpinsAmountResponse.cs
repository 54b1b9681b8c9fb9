/*
 * Response with a free-spin flag and a count of slot spin tokens.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

using JetBrains.Annotations;
public class GetSlotSpinsAmountResponse : BaseServerResponse
{
    public bool HasFreeSpin;
    public int SlotSpinTokens;
}
