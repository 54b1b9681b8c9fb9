/*
 * Server reply that carries a share link as the ShareUrl string.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class GetPlayerShareLinkResponse : BaseServerResponse
	{	
        public string ShareUrl;
	}
}
