using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MideRel.Extensions
{
    public static class MonoBehaviourExtensions
    {
        private static readonly Dictionary<KeyValuePair<MonoBehaviour, Action>, Coroutine> RepeatingMethods =
            new Dictionary<KeyValuePair<MonoBehaviour, Action>, Coroutine>();

        public static void Invoke(this MonoBehaviour behaviour, Action method, float delay)
        {
            behaviour.StartCoroutine(InvokeRoutine(method, delay, -1f));
        }

        public static void InvokeMethodRepeating(this MonoBehaviour behaviour, Action method, float delay, float repeatRate)
        {
            behaviour.CancelMethodRepeating(method);
            RepeatingMethods[new KeyValuePair<MonoBehaviour, Action>(behaviour, method)] =
                behaviour.StartCoroutine(InvokeRoutine(method, delay, repeatRate));
        }

        public static void CancelMethodRepeating(this MonoBehaviour behaviour, Action method)
        {
            var key = new KeyValuePair<MonoBehaviour, Action>(behaviour, method);
            Coroutine coroutine;
            if (RepeatingMethods.TryGetValue(key, out coroutine))
            {
                RepeatingMethods.Remove(key);
                behaviour.StopCoroutine(coroutine);
            }
        }

        private static IEnumerator InvokeRoutine(Action method, float delay, float repeatRate)
        {
            yield return new WaitForSeconds(delay);
            method();
            while (repeatRate >= 0f)
            {
                yield return new WaitForSeconds(repeatRate);
                method();
            }
        }
    }
}
