using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Helpers;
using TMPro;
using UnityEngine;

namespace PirateKings.GUI
{
    public class StopWatchCustomFormat : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private string _format = "{0}";

        private DateTime _endTime;

        public int RemainingSeconds
        {
            get { return Math.Max(0, (int)(_endTime - DateTime.Now).TotalSeconds); }
        }

        public event Action End;
        public event Action<int> Tick;

        public void StartTimer(int remainingSeconds)
        {
            _endTime = DateTime.Now.AddSeconds(remainingSeconds);
            JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
            JellyServiceLocator.CoroutineService.EachSecond += OnSecondPassed;
            OnSecondPassed();
        }

        public void Stop()
        {
            _endTime = DateTime.Now;
            JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
        }

        public string GetReminingTimeText()
        {
            return string.Format(_format, TimersTimeDefaultFormatHelper.GetFormatedTime(RemainingSeconds));
        }

        private void OnSecondPassed()
        {
            int remainingSeconds = RemainingSeconds;
            if (_text != null)
            {
                _text.text = GetReminingTimeText();
            }

            Tick.SafeInvoke(remainingSeconds);
            if (remainingSeconds <= 0)
            {
                Stop();
                End.SafeInvoke();
            }
        }

        private void OnDestroy()
        {
            JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
        }
    }
}
