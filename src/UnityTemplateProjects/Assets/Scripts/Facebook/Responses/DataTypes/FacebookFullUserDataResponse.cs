/*
 * Extends the playing-user model with permissions, playing friends and invitable friends. The
 * friend checks look up an id in the matching collection. FriendPermissionGranted has no
 * JsonProperty name and is set through SetFriendsPermissionGranted.
 */
using MideRel.Facebook.DataTypes.Json;

using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
	public class FacebookFullUserDataResponse : FacebookPlayingUserData
	{
		[JsonProperty(PropertyName = "permissions")]
		public FacebookPermissionCollection UserPermissions;
		[JsonProperty(PropertyName = "friends")]
		public FacebookFriendCollection PlayingFriends;
		[JsonProperty(PropertyName = "invitable_friends")]
		public FacebookFriendCollection InvitableFriends;

		public bool FriendPermissionGranted;

		public bool IsFriendWith(string friendId)
		{
			// Reads PlayingFriends directly, so the "friends" field must have been present in the
			// deserialized data.
			return PlayingFriends.ContainsFriendWithId(friendId);
		}

		public bool CanInviteToPlay(string friendId)
		{
			return InvitableFriends.ContainsFriendWithId(friendId);
		}

		public void SetFriendsPermissionGranted(bool friendPermissionGranted)
		{
			FriendPermissionGranted = friendPermissionGranted;
		}
	}
}
