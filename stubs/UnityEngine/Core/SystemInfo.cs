// Stand-in for the Unity engine: SystemInfo, describing the machine the host runs on.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();

		public static string deviceModel => "Host";

		public static string deviceName => Environment.MachineName;

		public static DeviceType deviceType => DeviceType.Handheld;

		public static string deviceUniqueIdentifier => Environment.MachineName;
	}
}
