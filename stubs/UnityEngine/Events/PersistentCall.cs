// Stand-in for the Unity engine: a listener kept with a UnityEvent's serialized data, as a scene or prefab file holds it:
// the target object, its method's name and what it is given (the event's value, nothing, or a fixed int or string), called by name.
// Instantiate points a copy's call at the copy's own target.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField]
		internal Object target;

		[SerializeField]
		internal string methodName;

		[SerializeField]
		internal PersistentListenerMode mode;

		[SerializeField]
		internal int intArgument;

		[SerializeField]
		internal string stringArgument;

		internal void Invoke(params object[] eventValues)
		{
			if (target == null)
				return;
			object[] arguments = mode == PersistentListenerMode.EventDefined ? eventValues : mode == PersistentListenerMode.Int ? new object[] { intArgument }
				: mode == PersistentListenerMode.String ? new object[] { stringArgument } : new object[0];
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(m => m.Name == methodName && m.GetParameters().Length == arguments.Length);
			try
			{
				method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
