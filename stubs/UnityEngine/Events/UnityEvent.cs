// Stand-in for the Unity engine: UnityEvent, listeners added at run time and called in order on Invoke, after the persistent
// calls that a scene or prefab file holds (a target's public method, called on the copy's own target in an instantiated copy).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[Serializable]
		private class PersistentCall
		{
			public Object Target;
			public string Method;
		}

		[NonSerialized]
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		[SerializeField]
		private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

		/// <summary>The scene data's call: the host builds scenes and prefabs with it, as the editor would save them.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			_persistentCalls.Add(new PersistentCall { Target = target, Method = methodName });
		}

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		public void Invoke()
		{
			foreach (PersistentCall call in _persistentCalls.ToArray())
				if (call.Target != null)
					call.Target.GetType().GetMethod(call.Method, Type.EmptyTypes).Invoke(call.Target, null);
			foreach (UnityAction listener in _listeners.ToArray())
				listener();
		}
	}
}
