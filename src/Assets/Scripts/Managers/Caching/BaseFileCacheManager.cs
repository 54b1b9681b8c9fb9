/*
 * Gives file cache managers, which are not MonoBehaviours, a way to run coroutines on a shared
 * helper GameObject, plus trace and exception logging. Both log helpers write at the plain Log
 * level.
 */
using System.Collections;
using MideRel.Logs;
using UnityEngine;
using MideRel.Utils;

namespace PirateKings.Managers.Caching
{
    public abstract class BaseFileCacheManager
    {
        protected BaseFileCacheManager()
        {
        }

        protected Coroutine StartCoroutineInternal(IEnumerator coroutineBody)
        {
            return JBMonoHelper.HelperGameObject.StartCoroutine(coroutineBody);
        } 

        protected void LogTrace(string message)
        {
            JellyLog.Log(message, LogLevelType.Log);
        }

        /// <summary>
        /// A null exception logs the message alone; otherwise only e.Message is appended, without
        /// the stack trace.
        /// </summary>
        protected void LogException(string message, System.Exception e = null)
        {
            if (e != null)
            {
                message = string.Format("{0}. Exception: {1}", message, e.Message);
            }
            JellyLog.Log(message, LogLevelType.Log);
        }
    }
}
