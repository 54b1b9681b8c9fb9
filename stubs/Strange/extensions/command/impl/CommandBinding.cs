// Replacement for StrangeIoC: the commands bound to one signal.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;

namespace strange.extensions.command.impl
{
	public class CommandBinding : ICommandBinding
	{
		internal readonly List<Type> commands = new List<Type>();
		internal bool sequence;
		internal bool once;

		public ICommandBinding To<T>()
		{
			commands.Add(typeof(T));
			return this;
		}

		public ICommandBinding InSequence()
		{
			sequence = true;
			return this;
		}

		public ICommandBinding Once()
		{
			once = true;
			return this;
		}
	}
}
