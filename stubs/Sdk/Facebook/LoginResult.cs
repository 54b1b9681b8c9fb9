// Stand-in for the Facebook SDK: a sign-in's result, with the access token read from its answer.
using System;
using System.Globalization;

namespace Facebook.Unity
{
	public class LoginResult : ResultBase, ILoginResult
	{
		public LoginResult(ResultContainer container) : base(container)
		{
			string userId = Value("user_id");
			string token = Value("access_token");
			if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token))
				return;
			string lastRefresh = Value("last_refresh");
			AccessToken = new AccessToken(token, userId, FromUnix(Value("expiration_timestamp")), (Value("permissions") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries),
				lastRefresh == null ? (DateTime?)null : FromUnix(lastRefresh));
		}

		public AccessToken AccessToken { get; }

		private static DateTime FromUnix(string seconds)
		{
			return DateTimeOffset.FromUnixTimeSeconds(long.Parse(seconds ?? "0", CultureInfo.InvariantCulture)).UtcDateTime;
		}
	}
}
