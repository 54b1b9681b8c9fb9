// Stand-in for UnityEngine.SystemLanguage: the device's language.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English,
		Unknown
	}
}
