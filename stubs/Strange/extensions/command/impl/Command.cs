// Replacement for StrangeIoC: a command. It ends when Execute returns, unless it calls Retain, then when it calls Release;
// Fail ends it and stops the rest of its sequence.
using System;

namespace strange.extensions.command.impl
{
	public abstract class Command
	{
		internal SignalCommandBinder commandBinder;
		internal Action next;
		internal bool retained;
		internal bool failed;

		public abstract void Execute();

		public void Retain()
		{
			retained = true;
		}

		public virtual void Release()
		{
			retained = false;
			commandBinder?.ReleaseCommand(this);
		}

		public virtual void Fail()
		{
			failed = true;
			retained = false;
			commandBinder?.ReleaseCommand(this);
		}
	}
}
