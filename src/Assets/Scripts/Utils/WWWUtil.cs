using System.Collections;
using System;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Utils
{
    ///
    /// Utilities for fetching files from the web though www.
    /// 

    public static class WWWUtil
    {
        ///
        /// Loads a string from web. Doesn't return any http error like 404.
        /// callback may be null.
        /// 

        public static System.Collections.IEnumerator LoadTextFromWeb(string url, Action<string> callback, float timeoutSeconds = 15f)
        {
            UnityEngine.WWW wwwLoader = new UnityEngine.WWW(url);

            // The deadline uses scaled game time: with Time.time at 100 and timeoutSeconds at 15,
            // the loop stops once Time.time reaches 115, and a timeScale of zero stops it from
            // advancing.
            float timeout = UnityEngine.Time.time + timeoutSeconds;
            while (!wwwLoader.isDone && wwwLoader.error == null && UnityEngine.Time.time < timeout)
            {
                yield return null;
            }

            if (wwwLoader.error != null)
            {
                Debugger.Log(String.Format("Received error on {0}!\n{1}", url, wwwLoader.error), Debugger.LogLevelType.Error);
                FinishedLoad(wwwLoader, callback);
                yield break;
            }

            // This branch runs only when no error was seen, so an unfinished request here means
            // the deadline passed, and FinishedLoad then gives null to the callback.
            if (!wwwLoader.isDone)
            {
                Debugger.Log(String.Format("Timeout retrieving {0}.", url), Debugger.LogLevelType.Error);
                FinishedLoad(wwwLoader, callback);
                yield break;
            }

            FinishedLoad(wwwLoader, callback);

            yield break;
        }

        /// <summary>
        /// The callback gets null for an error, a timeout or a null www alike, and the WWW is
        /// disposed in every case where it is not null.
        /// </summary>
        private static void FinishedLoad(UnityEngine.WWW www, Action<string> callback)
        {
            string result = null;

            if (www != null)
            {
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    result = www.text;
                }

                www.Dispose();
            }

            if (callback != null)
                callback(result);
        }

        ///
        /// Loads a string from web. Doesn't return any http error like 404.
        /// 

        public static IEnumerator LoadTextFromWeb(string url, float timeoutSeconds = 15f)
        {
            UnityEngine.WWW wwwLoader = new UnityEngine.WWW(url);
            yield return new MideRel.Coroutines.Yields.ConcereteYields.WaitForWWW(wwwLoader, timeoutSeconds);

            if (wwwLoader.error != null)
            {
                MideRel.Logs.JellyLog.Log(
                    string.Format("Received error on {0}!\n{1}", url, wwwLoader.error),
                    MideRel.Logs.LogLevelType.Error);
                // This yields the inner enumerator itself, and its single value, the text or null,
                // is seen only by whoever iterates that enumerator.
                yield return FinishedLoad(wwwLoader);
                yield break;
            }

            if (!wwwLoader.isDone)
            {
                UnityEngine.Debug.Log(string.Format("Timeout retrieving {0}.", url));
                yield return FinishedLoad(wwwLoader);
                yield break;
            }

            yield return FinishedLoad(wwwLoader);

            yield break;
        }

        private static IEnumerator FinishedLoad(UnityEngine.WWW www)
        {
            string result = null;

            if (www != null)
            {
                if (www.isDone && string.IsNullOrEmpty(www.error))
                    result = www.text;

                www.Dispose();
            }

            yield return result;
        }
    }
}
