// Replacement for the Loom threading helper: runs a body on a background thread of its own.
using System;
using System.Threading;

public static class Loom
{
	public static Thread StartSingleThread(Action<object> targetMethod, object argument, ThreadPriority priority, bool runInBackground)
	{
		var thread = new Thread(() => targetMethod(argument)) { Priority = priority, IsBackground = runInBackground };
		thread.Start();
		return thread;
	}
}
