/*
 * Request that sets the player's current pirate avatar; avatarId is stored in PirateAvatar, and
 * the credentials go to the base constructor.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class SetCurrentPlayerPirateAvatarRequest : BasePlayerRequest
	{
		public string PirateAvatar;

		public SetCurrentPlayerPirateAvatarRequest(string secretKey, string sessionToken, string businessToken, string avatarId)
			: base(secretKey, sessionToken, businessToken)
		{
			PirateAvatar = avatarId;
		}
	}
}
