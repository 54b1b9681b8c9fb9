/*
 * Compares game time against the system clock to detect a game running faster or slower than real
 * time. Each frame it adds the frame's unscaled delta to a sum. Every _framesToSum frames it
 * compares that sum with the wall-clock time since the previous check. Enough consecutive
 * mismatches raise SpeedHackDetected, after which the component can remove itself.
 */
using System;
using UnityEngine;

namespace MideRel.Misc
{
    public class SpeedHackDetection : MonoBehaviour
    {
        #region Public Events

        public event Action SpeedHackDetected;

        #endregion

        #region Unity EL

        /// <summary>
        /// Number of back-to-back windows over the threshold; any window within the threshold
        /// resets it to zero.
        /// </summary>
        private int _consecutivePositiveDetections;
        private DateTime lastDateTime;
        private int _frameCounter;
        private float _deltaSum;

        [SerializeField]
        private int _consecutiveDetectionsToVerify = 3;

        [SerializeField]
        private float _realTimeVsUnityTimeTreshold = 0.5f;

        [SerializeField]
        private int _framesToSum = 60;

        [SerializeField]
        private bool _fireExactlyOnce = true;

        private void Awake()
        {
            lastDateTime = DateTime.Now;
        }

        private void Update()
        {
            _frameCounter++;

            // Dividing by timeScale removes deliberate slow-motion or speed-up, so only a change
            // in the underlying clock shows up.
            _deltaSum += Time.deltaTime / Time.timeScale;

            if (_frameCounter < _framesToSum)
            {
                return;
            }

            _frameCounter = 0;

            DateTime now = DateTime.Now;
            TimeSpan timeSpan = now - lastDateTime;

            // The absolute value means both faster and slower game time count. Example: 60 frames
            // summing to 1.0 s while 1.6 s passed gives 0.6, which is above the default 0.5.
            float difference = Mathf.Abs((float)(timeSpan.TotalSeconds - _deltaSum));

            //If the difference is too high we double check (to make sure it's not simply last frame lag).
            if (difference > _realTimeVsUnityTimeTreshold)
            {
                _consecutivePositiveDetections++;

                // The test is strictly greater, so with the default 3 the event first fires on the
                // fourth consecutive positive window. Without _fireExactlyOnce the counter is not
                // reset, so every further positive window fires again.
                if (_consecutivePositiveDetections > _consecutiveDetectionsToVerify)
                {
                    if (SpeedHackDetected != null)
                    {
                        SpeedHackDetected();
                    }

                    if (_fireExactlyOnce)
                    {
                        SpeedHackDetected = null;
                        // Destroy(this) removes only this component, not its GameObject. Clearing
                        // the event first drops all handlers.
                        Destroy(this);
                        return;
                    }
                }
            }
            else
            {
                _consecutivePositiveDetections = 0;
            }

            // Skipped on the destroy path because of the early return; otherwise the next window
            // starts from now with an empty sum.
            lastDateTime = now;
            _deltaSum = 0f;
        }

        #endregion
    }
}
