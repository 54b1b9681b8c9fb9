// Stand-in for UnityEngine.KeyCode: the keys the code reads.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		A = 97
	}
}
