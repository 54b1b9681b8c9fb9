// Stand-in for the Firebase Cloud Messaging SDK: no push server here. The device's registration token, made once a run,
// is handed to each TokenReceived handler as it subscribes, as the SDK hands over the token it already holds. A push
// message arrives only through Deliver (the push server's part, for the host or a test).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		private static readonly string Token = Guid.NewGuid().ToString("N");
		private static EventHandler<TokenReceivedEventArgs> _tokenReceived;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				_tokenReceived += value;
				Debug.Log("[Firebase Messaging stand-in] token " + Token);
				value?.Invoke(null, new TokenReceivedEventArgs(Token));
			}
			remove { _tokenReceived -= value; }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		public static void Deliver(IDictionary<string, string> data)
		{
			Debug.Log("[Firebase Messaging stand-in] message " + string.Join(", ", data));
			MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage(data)));
		}
	}
}
