// Stand-in for the Unity engine: UnityEvent, the persistent calls that a scene or prefab holds (copied with it, each on
// the copy's own target) and the listeners added at run time, called in that order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		[SerializeField]
		internal List<PersistentCall> _persistentCalls = new List<PersistentCall>();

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
				call.Invoke();
			foreach (UnityAction listener in _listeners.ToArray())
				listener();
		}
	}

	/// <summary>A call that a scene or prefab file holds: a method of an object of that file, by name.</summary>
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField]
		internal Object _target;

		[SerializeField]
		internal string _methodName;

		internal void Invoke()
		{
			if (_target != null)
				_target.GetType().GetMethod(_methodName, Type.EmptyTypes).Invoke(_target, null);
		}
	}
}
