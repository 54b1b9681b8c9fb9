using System;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Utils
{
    public class TweenWrapper
    {
        public event Action<long> ValueChanged;

        private readonly ValueToTween _tweener;
        private readonly Action<long> _setValue;
        private long _from;
        private long _to;

        public TweenWrapper(ValueToTween tweener, Action<long> setValue)
        {
            _tweener = tweener;
            _setValue = setValue;
            _tweener.OnValueChanged += OnTweenerValueChanged;
        }

        public void Play(long from, long to, float time)
        {
            _from = from;
            _to = to;
            _tweener.Play(0f, 1f, time);
        }

        public void UnregisterEvents()
        {
            _tweener.OnValueChanged -= OnTweenerValueChanged;
        }

        private void OnTweenerValueChanged(float progress)
        {
            long value = _from + (long)Math.Round((_to - _from) * (double)progress);
            _setValue.SafeInvoke(value);
            ValueChanged.SafeInvoke(value);
        }
    }
}
