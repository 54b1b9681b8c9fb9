// Stand-in for the Unity engine: UnityEvent<T0>, listeners kept with its serialized data (PersistentCall) and listeners added at run time, called in order with the value.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0>
	{
		[SerializeField]
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		[NonSerialized]
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
				call.Invoke(arg0);
			foreach (UnityAction<T0> listener in _listeners.ToArray())
				listener(arg0);
		}
	}
}
