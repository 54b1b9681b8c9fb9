// Stand-in for the Fabric Crashlytics SDK: no crash reporting here; each call is logged, and a forced crash only logs.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void SetUserIdentifier(string identifier)
		{
			Debug.Log("[Crashlytics stand-in] user identifier " + identifier);
		}

		public static void SetUserName(string name)
		{
			Debug.Log("[Crashlytics stand-in] user name " + name);
		}

		public static void Crash()
		{
			Debug.Log("[Crashlytics stand-in] asked to crash the app");
		}
	}
}
