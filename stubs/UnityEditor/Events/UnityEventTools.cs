// Stand-in for the Unity editor's UnityEventTools: what the editor does when a scene or prefab is made, adding a listener
// that is kept with the event's serialized data (the host builds the scenes here).
using UnityEngine.Events;

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
		{
			unityEvent.persistentCalls.Add(Call(call.Target, call.Method.Name, PersistentListenerMode.Void));
		}

		public static void AddIntPersistentListener(UnityEvent unityEvent, UnityAction<int> call, int argument)
		{
			PersistentCall persistent = Call(call.Target, call.Method.Name, PersistentListenerMode.Int);
			persistent.intArgument = argument;
			unityEvent.persistentCalls.Add(persistent);
		}

		public static void AddStringPersistentListener(UnityEvent unityEvent, UnityAction<string> call, string argument)
		{
			PersistentCall persistent = Call(call.Target, call.Method.Name, PersistentListenerMode.String);
			persistent.stringArgument = argument;
			unityEvent.persistentCalls.Add(persistent);
		}

		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
		{
			unityEvent.persistentCalls.Add(Call(call.Target, call.Method.Name, PersistentListenerMode.EventDefined));
		}

		public static void AddVoidPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction call)
		{
			unityEvent.persistentCalls.Add(Call(call.Target, call.Method.Name, PersistentListenerMode.Void));
		}

		private static PersistentCall Call(object target, string methodName, PersistentListenerMode mode)
		{
			return new PersistentCall { target = (UnityEngine.Object)target, methodName = methodName, mode = mode };
		}
	}
}
