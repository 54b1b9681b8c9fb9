using System;
using System.Collections;
using MideRel.Extensions;

namespace MideRel.Coroutines
{
    public class JellyCoroutine<T> : IEnumerator
    {
        #region Public Events

        public event Action<T> GotValue;

        #endregion

        #region Private Fields

        private readonly IEnumerator _routine;

        #endregion

        #region Constructors

        public JellyCoroutine(IEnumerator routine)
        {
            _routine = routine;
        }

        #endregion

        #region Public Properties

        public T Value { get; private set; }

        public object Current { get; private set; }

        public Exception Exception { get; private set; }

        #endregion

        #region Public Methods

        public bool MoveNext()
        {
            while (MoveRoutine())
            {
                if (_routine.Current is T)
                {
                    Value = (T)_routine.Current;
                    GotValue.SafeInvoke(Value);
                    continue;
                }

                Current = _routine.Current;
                return true;
            }

            return false;
        }

        private bool MoveRoutine()
        {
            try
            {
                return _routine.MoveNext();
            }
            catch (Exception exception)
            {
                Exception = exception;
                return false;
            }
        }

        public void Reset()
        {
            _routine.Reset();
        }

        #endregion
    }
}
