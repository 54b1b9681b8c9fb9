// Stand-in for the Facebook SDK's settings: the app ids (production, development) and the one in use. "0" is the SDK's
// id of an app not yet set up; the host or a test may set real ones.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FacebookSettings
	{
		public static List<string> AppIds { get; set; } = new List<string> { "0", "0" };

		public static int SelectedAppIndex { get; set; }

		public static string AppId => AppIds[SelectedAppIndex];
	}
}
