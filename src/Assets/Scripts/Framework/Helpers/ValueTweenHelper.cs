/*
 * Animates a float from one value to another over a duration on the shared coroutine service,
 * reporting each frame's value and resolving a promise at the end.
 */
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using RSG;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers
{
	public static class ValueTweenHelper
	{
        private static ICoroutineService CoroutineService => JellyServiceLocator.CoroutineService;

        public static IPromise Tween(float from, float to, float duration, System.Action<float> progressCallbck)
        {
            var promise = new Promise();
            CoroutineService.StartCoroutine(TweenInternal(promise, from, to, duration, progressCallbck));
            return promise;
		}

		static IEnumerator TweenInternal(Promise promise, float from, float to, float duration, System.Action<float> progressCallbck)
		{
			float initialTime = Time.time;
			float timeFactor = 0f;

			do
			{
				// This uses scaled Time.time. Mathf.Lerp clamps the factor, so the last callback,
				// made once the factor passes 1, gets exactly the target value, and the promise
				// resolves a frame later.
				timeFactor = (Time.time - initialTime) / duration;

				var value = Mathf.Lerp(from, to, timeFactor);
				progressCallbck.SafeInvoke(value);

				yield return null;

			} while (timeFactor <= 1f);
			
			promise.Resolve();
		}
	}
}
