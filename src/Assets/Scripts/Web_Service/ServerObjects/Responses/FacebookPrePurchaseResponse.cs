/*
 * Response carrying a PurchaseID string on top of BaseServerResponse.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class FacebookPrePurchaseResponse : BaseServerResponse
{
    public string PurchaseID;
    public FacebookPrePurchaseResponse() { } 
}
