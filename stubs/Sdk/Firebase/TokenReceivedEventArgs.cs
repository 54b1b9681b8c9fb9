// Stand-in for the Firebase Cloud Messaging SDK: the registration token handed to TokenReceived.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		internal TokenReceivedEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; }
	}
}
