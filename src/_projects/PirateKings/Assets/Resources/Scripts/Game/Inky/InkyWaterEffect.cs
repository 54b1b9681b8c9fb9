/*
 * Plays two foam particle systems for a set time after an optional delay, using one coroutine per
 * call. Stop is public and halts both systems at once.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.Inky
{
    public class InkyWaterEffect : MonoBehaviour
    {
        #region Fields

        [SerializeField] private ParticleSystem _foamRipplesParticleSystem;
        [SerializeField] private ParticleSystem _foamBubblesParticleSystem;

        [SerializeField] private int _splashParticleAmount = 20;
        #endregion

        #region Public

        /// <summary>
        /// Each call starts its own coroutine. If calls overlap, one coroutine's Stop can end
        /// another's playback early.
        /// </summary>
        public void TimedPlay(float preDelay, float duration)
        {
            StartCoroutine(TimedPlayCoro(preDelay, duration));
        }

        #endregion

        #region Private

        private void Play()
        {
            _foamRipplesParticleSystem.Play();
            _foamBubblesParticleSystem.Play();
        }

        public void Stop()
        {
            _foamRipplesParticleSystem.Stop();
            _foamBubblesParticleSystem.Stop();
        }

        private IEnumerator TimedPlayCoro(float preDelay, float duration)
        {
            // A zero or negative pre-delay plays at once, without waiting a frame.
            if (preDelay > 0)
            {
                yield return new WaitForSeconds(preDelay);
            }

            Play();

            yield return new WaitForSeconds(duration);

            Stop();
        }

        #endregion
    }
}
