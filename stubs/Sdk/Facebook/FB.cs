// Stand-in for the Facebook SDK (Facebook.Unity.FB): no Facebook here. Each call is logged and answered at once. Sign-in
// is a service this stand-in does not rebuild: it answers as the user who cancels, unless StandInUserId (a setting of the
// host or a test) names a local test user, who then signs in with the permissions asked. The session is kept on disk as
// the SDK keeps it. Canvas.Pay answers unpaid (the user cancels) unless a test sets Canvas.StandInPaid; a paid request
// stays in Facebook's payments record, which the game server stand-in asks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		private const string SessionKey = "FacebookStandIn.AccessToken";
		private const string NoTokenError = "{\"error\":{\"message\":\"An active access token must be used to query information about the current user.\",\"code\":2500}}";

		public static string StandInUserId { get; set; }

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true,
			string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			Log("Init " + appId);
			if (PlayerPrefs.HasKey(SessionKey))
				AccessToken.CurrentAccessToken = new LoginResult(new ResultContainer(PlayerPrefs.GetString(SessionKey))).AccessToken;
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			Log("ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn("Read", permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn("Publish", permissions, callback);
		}

		private static void LogIn(string kind, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			permissions = permissions ?? new string[0];
			Log("LogInWith" + kind + "Permissions " + string.Join(",", permissions) + (string.IsNullOrEmpty(StandInUserId) ? ": cancelled" : ": signed in as " + StandInUserId));
			string answer = "{\"cancelled\":true}";
			if (!string.IsNullOrEmpty(StandInUserId))
			{
				AccessToken current = AccessToken.CurrentAccessToken;
				IEnumerable<string> granted = current != null && current.UserId == StandInUserId ? current.Permissions.Union(permissions) : permissions;
				AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), StandInUserId, DateTime.UtcNow.AddDays(60), granted, DateTime.UtcNow);
				answer = AccessToken.CurrentAccessToken.ToJson();
				PlayerPrefs.SetString(SessionKey, answer);
			}
			callback?.Invoke(new LoginResult(new ResultContainer(answer)));
		}

		public static void LogOut()
		{
			Log("LogOut");
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey(SessionKey);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Log("API " + method + " " + query);
			string answer = NoTokenError;
			if (IsLoggedIn)
				answer = method != HttpMethod.GET ? "{\"success\":true}"
					: query.TrimStart('/').StartsWith("me") ? "{\"id\":\"" + AccessToken.CurrentAccessToken.UserId + "\"}" : "{\"data\":[]}";
			callback?.Invoke(new GraphResult(new ResultContainer(answer)));
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			string[] recipients = (to ?? new string[0]).ToArray();
			Log("AppRequest " + actionType + " " + objectId + " to " + string.Join(",", recipients) + ": " + message);
			string answer = !IsLoggedIn ? NoTokenError : recipients.Length == 0 ? "{\"cancelled\":true}"
				: "{\"request\":\"" + Guid.NewGuid().ToString("N") + "\",\"to\":\"" + string.Join(",", recipients) + "\"}";
			callback?.Invoke(new AppRequestResult(new ResultContainer(answer)));
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null,
			string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Log("FeedShare to " + toId + ": " + link + " " + linkName);
			string answer = IsLoggedIn ? "{\"id\":\"" + AccessToken.CurrentAccessToken.UserId + "_" + Guid.NewGuid().ToString("N") + "\"}" : NoTokenError;
			callback?.Invoke(new ShareResult(new ResultContainer(answer)));
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Log("LogAppEvent " + logEvent + " " + valueToSum);
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Log("LogPurchase " + logPurchase + " " + currency);
		}

		private static void Log(string message)
		{
			Debug.Log("[Facebook stand-in] " + message);
		}

		public static class Canvas
		{
			private static readonly HashSet<string> Paid = new HashSet<string>();

			public static bool StandInPaid { get; set; }

			/// <summary>Facebook's payments record, as the game server asks it about a payment request.</summary>
			internal static bool IsPaid(string requestId)
			{
				return Paid.Contains(requestId);
			}

			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Log("Canvas.Pay " + product + " x" + quantity + " request " + requestId + (StandInPaid ? ": paid" : ": cancelled"));
				if (StandInPaid)
					Paid.Add(requestId);
				string answer = StandInPaid
					? "{\"response\":{\"payment_id\":\"" + Guid.NewGuid().ToString("N") + "\",\"quantity\":\"" + quantity + "\",\"request_id\":\"" + requestId + "\",\"status\":\"completed\"}}"
					: "{\"response\":{\"error_code\":1383010,\"error_message\":\"User canceled the order.\"}}";
				callback?.Invoke(new PayResult(new ResultContainer(answer)));
			}
		}
	}
}
