using UnityEngine;

namespace MideRel.Coroutines.Yields.ConcereteYields
{
    public class WaitForWWW : CustomYieldInstruction
    {
        private readonly WWW _www;
        private readonly float _timeout;

        public WaitForWWW(WWW www, float timeoutSeconds)
        {
            _www = www;
            _timeout = Time.time + timeoutSeconds;
        }

        public override bool keepWaiting
        {
            get { return !_www.isDone && _www.error == null && Time.time < _timeout; }
        }
    }
}
