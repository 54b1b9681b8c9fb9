// Stand-in for the Unity engine: ScriptableObject, a data asset made with CreateInstance.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var instance = (T)System.Activator.CreateInstance(typeof(T), true);
			StandIn.Serialization.SetDefaults(instance, 0);
			return instance;
		}
	}
}
