// Stand-in for the Facebook SDK: the signed-in user's access token.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions.ToArray();
			LastRefresh = lastRefresh;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; }

		public DateTime ExpirationTime { get; }

		public IEnumerable<string> Permissions { get; }

		public string UserId { get; }

		public DateTime? LastRefresh { get; }

		public string ToJson()
		{
			var json = new Dictionary<string, object>
			{
				{ "expiration_timestamp", new DateTimeOffset(ExpirationTime).ToUnixTimeSeconds().ToString() },
				{ "permissions", string.Join(",", Permissions) },
				{ "user_id", UserId },
				{ "access_token", TokenString }
			};
			if (LastRefresh.HasValue)
				json["last_refresh"] = new DateTimeOffset(LastRefresh.Value).ToUnixTimeSeconds().ToString();
			return Json.Serialize(json);
		}
	}
}
