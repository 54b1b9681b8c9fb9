/*
 * Response to entering a name, adding nothing to BaseServerResponse.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class EnterNameResponse : BaseServerResponse
{
    public EnterNameResponse() { }
}
