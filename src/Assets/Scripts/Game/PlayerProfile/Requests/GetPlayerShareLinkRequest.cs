/*
 * Request for a player's share link of a chosen type.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class GetPlayerShareLinkRequest : BasePlayerRequest
	{
		/// <summary>
		/// FriendInvite = 1 is the only member, so an unset ShareLinkType field holds 0, which
		/// names no member.
		/// </summary>
		public enum ShareLinkType { FriendInvite = 1 }

		public ShareLinkType LinkType;

		public GetPlayerShareLinkRequest(string secretKey, string sessionToken, string businessToken, ShareLinkType linkType)
			: base(secretKey, sessionToken, businessToken)
		{
			LinkType = linkType;
		}
	}
}
