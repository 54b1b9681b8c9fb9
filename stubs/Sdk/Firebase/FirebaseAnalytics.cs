// Stand-in for the Firebase Analytics SDK: no Firebase here; each event is logged.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log("[Firebase Analytics stand-in] " + name + " " + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value)));
		}
	}
}
