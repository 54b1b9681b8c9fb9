/*
 * Runs coroutines and delayed callbacks on the shared JBMonoHelper helper object and relays that
 * object's once-a-second tick through the EachSecond event. WaitFor comes in two forms: the
 * callback form starts a coroutine and returns it, and the promise form is built on top of it. A
 * delay of zero or less skips the coroutine and runs the callback at once.
 */
using System;
using System.Collections;
using RSG;
using UnityEngine;
using MideRel.Extensions;
using MideRel.Utils;

namespace PirateKings.Framework.Services
{
    public class CoroutineService : ICoroutineService
    {
        #region events and delegates

        public event Action EachSecond;

        #endregion
        #region c'tor

        public CoroutineService()
        {
            // Subscribed in the constructor with no matching unsubscribe here, so every instance
            // keeps receiving ticks while the helper lives.
            JBMonoHelper.HelperGameObject.EverySecond += OnEverySecond;
        }

        #endregion
        #region ./api

        public Coroutine StartCoroutine(IEnumerator coroutineBody)
        {
            return JBMonoHelper.HelperGameObject.StartCoroutine(coroutineBody);
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if( coroutine == null )
                return;

            JBMonoHelper.HelperGameObject.StopCoroutine(coroutine);
        }

        public Coroutine WaitFor(Action callback, float delay)
        {
            // With a delay of zero or less the callback runs synchronously and null is returned,
            // which StopCoroutine accepts and ignores.
            if( delay <= 0 )
            {
                callback.SafeInvoke();
                return null;
            }

            return StartCoroutine(WaitForCoroutine(callback, delay));
        }

        public IPromise WaitFor(float delay)
        {
            Promise promise = new Promise();
            // With delay <= 0 the promise is already resolved when it is returned.
            WaitFor(delegate
            {
                promise.Resolve();
            }, delay);
            return promise;
        }

        #endregion
        #region ./private impl

        private void OnEverySecond()
        {
           EachSecond.SafeInvoke();
        }

        private IEnumerator WaitForCoroutine(Action callback, float delay)
        {
            // WaitForSeconds counts scaled game time, so a time scale of 0 holds the callback
            // back.
            yield return new WaitForSeconds(delay);
            callback.SafeInvoke();
        }

        #endregion
    }
}
