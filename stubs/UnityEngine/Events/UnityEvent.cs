// Stand-in for the Unity engine: UnityEvent, listeners kept with its serialized data (PersistentCall) and listeners added at run time, called in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[SerializeField]
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		[NonSerialized]
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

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
			foreach (PersistentCall call in persistentCalls.ToArray())
				call.Invoke();
			foreach (UnityAction listener in _listeners.ToArray())
				listener();
		}
	}
}
