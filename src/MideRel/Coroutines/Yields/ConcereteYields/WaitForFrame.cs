using UnityEngine;

namespace MideRel.Coroutines.Yields.ConcereteYields
{
    public class WaitForFrame : CustomYieldInstruction
    {
        private bool _waited;

        public override bool keepWaiting
        {
            get
            {
                bool keep = !_waited;
                _waited = true;
                return keep;
            }
        }
    }
}
