using System;
using System.Collections;
using RSG;
using UnityEngine;

namespace PirateKings.Framework.Services
{
    public interface ICoroutineService
    {
        event Action EachSecond;

        Coroutine StartCoroutine(IEnumerator coroutineBody);

        void StopCoroutine(Coroutine coroutine);

        Coroutine WaitFor(Action callback, float delay);

        IPromise WaitFor(float delay);
    }
}
