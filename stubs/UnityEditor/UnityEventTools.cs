// Stand-in for the Unity editor: UnityEventTools, with which a scene or prefab gets a button's persistent call.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
		{
			unityEvent._persistentCalls.Add(new PersistentCall { _target = (Object)call.Target, _methodName = call.Method.Name });
		}
	}
}
