// Replacement for RSG.ExceptionEventArgs (RSG promises): carries an unhandled rejection to Promise.UnhandledException.
using System;

namespace RSG
{
	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}
