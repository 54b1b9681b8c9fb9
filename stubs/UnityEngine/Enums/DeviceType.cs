// Stand-in for UnityEngine.DeviceType: the kind of device, as SystemInfo reports it.
namespace UnityEngine
{
	public enum DeviceType
	{
		Handheld
	}
}
