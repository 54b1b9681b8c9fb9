// Stand-in for the Unity engine: what a persistent listener is given when its event is invoked.
namespace UnityEngine.Events
{
	public enum PersistentListenerMode
	{
		EventDefined,
		Void,
		Int,
		String
	}
}
