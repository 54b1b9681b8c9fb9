/*
 * Fetches textures for a web build that keeps nothing on disk. GetTexture checks the URL, then
 * runs LoadFileFromRemoteSource as a nested coroutine through the base class. That coroutine asks
 * the texture utilities for the image and passes the texture and success flag to the caller's
 * callback. The other members answer as an empty cache: nothing stored, nothing cached, empty
 * paths, zero files cleared.
 */
using UnityEngine;
using System.Collections;
using MideRel.Extensions;
using PirateKings.Managers.Caching;

namespace PirateKings.Managers.Caching
{
    public class WebFileCacheManager : BaseFileCacheManager, IFileCacheManager
    {
        public WebFileCacheManager()
        {
        }
        public void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath)
        {
            // no need to store texture locally in web context
        }
        /// <summary>
        /// This is a coroutine, so the caller must run it. Bad input does not throw: the failure is
        /// logged and the callback receives a null texture and false.
        /// </summary>
        public IEnumerator GetTexture(string remoteTextureUrl, System.Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            if (string.IsNullOrEmpty(remoteTextureUrl))
            {
                var exception = new System.ArgumentNullException("remoteTextureUrl");
                LogException(exception.Message, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }
            // Only absolute URIs pass, so a relative path such as "images/a.png" is rejected here
            // instead of reaching the loader.
            if (!System.Uri.IsWellFormedUriString(remoteTextureUrl, System.UriKind.Absolute))
            {
                var errorMessage = string.Format("Remote texture URI isn't formated properly: {0}", remoteTextureUrl);
                var exception = new System.ArgumentException(errorMessage);
                LogException(errorMessage, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }
            LogTrace(string.Format("WebFileCacheManager:: loading texture: {0},", remoteTextureUrl));
            yield return StartCoroutineInternal(LoadFileFromRemoteSource(loadCallback, remoteTextureUrl, timeoutSeconds, fallbackTexture));
        }
        public void ClearCachedFiles(int daysFileReminingInCache, System.Action<int> resultCallback)
        {
            // Reports zero removed files, because no local files exist; the age argument is not
            // used.
            if (resultCallback != null)
            {
                resultCallback(0);
            }
        }
        public bool IsFileCached(string fileName)
        {
            return false;
        }
        public string GetLocalPathForFile(string fileName)
        {
            return string.Empty;
        }
        public bool CanCacheLocaly
        {
            get
            {
                return false;
            }
        }
        public int CachingPeriodInDays
        {
            get
            {
                return 0;
            }
        }
        private IEnumerator LoadFileFromRemoteSource(System.Action<Texture2D, bool> resultCallback, string textureRemoteUrl, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            // The loader's callback writes these locals, and they are read only after the yield
            // below completes.
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("WebFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl));
            var textureUtils = global::MideRel.JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl(textureRemoteUrl, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                LogTrace(string.Format("WebFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl));
            }, timeoutSeconds, fallbackTexture));
            // Runs even when loading failed, with the values the loader reported, or with null and
            // false if its callback never ran.
            resultCallback(resultTexture, wasTextureLoaded);
        }
    }
}
