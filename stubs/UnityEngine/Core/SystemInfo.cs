// Stand-in for the Unity engine: SystemInfo, describing the machine the host runs on; each data folder is a device, whose
// id is made once and kept there.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();

		public static string deviceModel => "Host";

		public static string deviceName => Environment.MachineName;

		public static DeviceType deviceType => DeviceType.Handheld;

		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Engine.DataPath, "DeviceId");
				if (!File.Exists(path))
				{
					Directory.CreateDirectory(Engine.DataPath);
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path);
			}
		}
	}
}
