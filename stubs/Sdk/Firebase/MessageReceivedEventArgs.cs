// Stand-in for the Firebase Cloud Messaging SDK: a push message as MessageReceived hands it on.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public sealed class MessageReceivedEventArgs : EventArgs
	{
		internal MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}

		public FirebaseMessage Message { get; }
	}

	public sealed class FirebaseMessage
	{
		internal FirebaseMessage(IDictionary<string, string> data)
		{
			Data = data;
		}

		public IDictionary<string, string> Data { get; }
	}
}
