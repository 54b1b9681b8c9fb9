/*
 * Hides a target object for a set number of seconds, then reactivates it, timed by a coroutine.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.Debug.AdminPanel.Common
{
    public class TemporarilyHide : MonoBehaviour
    {
        [SerializeField]
        private GameObject _objectToHide;
        [SerializeField]
        private float _defaultHideTime;
        [SerializeField]
        private MonoBehaviour _coroutineRunner;

        public void StartHiding()
        {
            if (_coroutineRunner == null)
            {
                // With no runner assigned, this component runs the coroutine, which Unity stops if
                // the runner's object is deactivated or destroyed.
                _coroutineRunner = this;
            }
            // Each call starts a separate coroutine, so overlapping calls reactivate the object
            // when the first finishes.
            _coroutineRunner.StartCoroutine(TemporarilyHideCoroutine(_defaultHideTime));
        }

        private IEnumerator TemporarilyHideCoroutine(float duration)
        {
            _objectToHide.SetActive(false);
            yield return new WaitForSeconds(duration);
            _objectToHide.SetActive(true);
        }
    }
}
