// Replacement for StrangeIoC: runs the commands bound to a signal when it dispatches; each command is built and injected
// through the context's binder, with the signal's values injected by their types.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
	public class SignalCommandBinder : ICommandBinder
	{
		private readonly Dictionary<Type, CommandBinding> _bindings = new Dictionary<Type, CommandBinding>();
		private readonly Dictionary<BaseSignal, Type> _signals = new Dictionary<BaseSignal, Type>();
		private readonly HashSet<Command> _running = new HashSet<Command>();
		private static readonly Dictionary<BaseSignal, SignalCommandBinder> Latest = new Dictionary<BaseSignal, SignalCommandBinder>();
		private bool _removed;

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public ICommandBinding Bind<T>()
		{
			var binding = new CommandBinding();
			_bindings[typeof(T)] = binding;
			if (injectionBinder.GetBinding(typeof(T)) == null)
			{
				injectionBinder.Bind<T>().ToSingleton();
			}
			var signal = (BaseSignal)injectionBinder.GetInstance(typeof(T));
			if (!_signals.ContainsKey(signal))
			{
				_signals[signal] = typeof(T);
				signal.BaseListener += OnDispatch;
			}
			// A context that binds the signal again (the game scene loaded anew) takes it over from a removed one.
			if (Latest.TryGetValue(signal, out SignalCommandBinder previous) && previous != this && previous._removed)
			{
				signal.BaseListener -= previous.OnDispatch;
				previous._signals.Remove(signal);
			}
			Latest[signal] = this;
			return binding;
		}

		/// <summary>The context goes: its running commands end; its signals keep their commands until another context binds them.</summary>
		public void OnRemove()
		{
			_removed = true;
			_running.Clear();
		}

		internal void ReleaseCommand(Command command)
		{
			if (_running.Remove(command) && !command.failed)
			{
				command.next?.Invoke();
			}
		}

		private void OnDispatch(BaseSignal signal, object[] values)
		{
			Type key = _signals[signal];
			if (!_bindings.TryGetValue(key, out CommandBinding binding))
			{
				return;
			}
			if (binding.once)
			{
				_bindings.Remove(key);
			}
			var injected = new Dictionary<Type, object>();
			for (int i = 0; i < values.Length; i++)
			{
				injected[signal.types[i]] = values[i];
			}
			if (binding.sequence)
			{
				RunSequence(binding.commands.ToArray(), 0, injected);
				return;
			}
			foreach (Type command in binding.commands.ToArray())
			{
				Run(command, injected, null);
			}
		}

		private void RunSequence(Type[] commands, int index, Dictionary<Type, object> values)
		{
			if (index < commands.Length)
			{
				Run(commands[index], values, () => RunSequence(commands, index + 1, values));
			}
		}

		private void Run(Type type, Dictionary<Type, object> values, Action next)
		{
			var command = (Command)injectionBinder.injector.Instantiate(type, values);
			command.commandBinder = this;
			command.next = next;
			_running.Add(command);
			command.Execute();
			if (!command.retained)
			{
				ReleaseCommand(command);
			}
		}
	}
}
