using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using MideRel.Extensions;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Helpers;

using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers.Caching
{
    public class DesktopFileCacheManager : BaseFileCacheManager, IFileCacheManager
    {
        /// <summary>
        /// Exposed through CachingPeriodInDays; ClearCachedFiles does not read it and takes its day
        /// count from the caller.
        /// </summary>
        public const int CACHE_DAYS = 7;

        /// <summary>
        /// Only the most recent prune thread is kept, and the busy state is derived from whether it
        /// is still alive.
        /// </summary>
        private Thread _lastClearThread;
        /// <summary>
        /// Written before the worker starts and cleared by the worker after it reports, which is
        /// why a call made while busy must return before touching it.
        /// </summary>
        private Action<int> _clearCachedFilesResultCallback;

        /// <summary>
        /// Resolved once at construction so the prune thread can use it without querying
        /// Application itself; the load paths call GetCacheDirectoryPath again and get the same
        /// platform directory.
        /// </summary>
        private readonly string _cacheDirectoryPath;

        public DesktopFileCacheManager()
        {
            _cacheDirectoryPath = GetCacheDirectoryPath();
        }

        private bool IsBusyWithCleaning { get { return CheckIsBusyWithCleaning(); } }

        #region IFileCacheManager implementation

        /// <summary>
        /// Negative day counts clamp to 0, and 0 days deletes nothing and reports 0 at once rather
        /// than clearing everything. For example, with 7 days the cutoff is now minus 7 days: a
        /// file last accessed 8 days ago is deleted, while one accessed 6 days ago is kept. The
        /// callback is invoked from the worker's thread body.
        /// </summary>
        public void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback)
        {
            daysFileReminingInCache = Math.Max(0, daysFileReminingInCache);
            TimeSpan timeSpanToLeave = TimeSpan.FromDays(daysFileReminingInCache);

            // The callback gets 0 here too, so a caller cannot tell "already busy" apart from
            // "nothing was old enough".
            if (IsBusyWithCleaning)
            {
                LogTrace("DesktopFileCacheManager is already busy with cleaning cached files");
                resultCallback.SafeInvoke(0);
                return;
            }

            if (TimeSpan.Zero == timeSpanToLeave)
            {
                resultCallback.SafeInvoke(0);
                return;
            }

            // Uses local time, which matches FileInfo.LastAccessTime as compared in the thread
            // body.
            DateTime dateToDelete = DateTime.Now - timeSpanToLeave;

            // Stored before the thread starts so the worker sees it when it finishes.
            _clearCachedFilesResultCallback = resultCallback;

            _lastClearThread = Loom.StartSingleThread(
                ClearCachedFilesThreadBody, dateToDelete, System.Threading.ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Bad input ends the coroutine after calling loadCallback with (null, false). Valid input
        /// is resolved to a cache path, and the cached/remote choice is fixed before any waiting.
        /// </summary>
        public IEnumerator GetTexture(
            string remoteTextureUrl, Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            if (string.IsNullOrEmpty(remoteTextureUrl))
            {
                var exception = new System.ArgumentNullException("remoteTextureUrl");
                LogException(exception.Message, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }
            // Only absolute URIs pass, so relative paths are rejected here and never reach
            // GetFileNameForUri.
            if(!Uri.IsWellFormedUriString(remoteTextureUrl, UriKind.Absolute))
            {
                var message = string.Format("Remote texture URI isn't formated properly: {0}", remoteTextureUrl);;
                var exception = new System.ArgumentException(message);
                LogException(message, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }

            string localTexturePath = GetLocalPathForRemote(remoteTextureUrl);
            var isCachedLocaly = IsFileCachedLocaly(localTexturePath);

            // Yields one frame at a time until the prune thread exits, so loads and writes do not
            // overlap with deletions.
            while (IsBusyWithCleaning) 
            {
                yield return null;
            }

            LogTrace(string.Format("DesktopFileCacheManager:: loading texture: {0}, cached: {1}", remoteTextureUrl, isCachedLocaly));

            yield return StartCoroutineInternal(GetTextureInternal (
                remoteTextureUrl, localTexturePath, isCachedLocaly, loadCallback, timeoutSeconds, fallbackTexture));
        }

        /// <summary>
        /// Uses the same mapping as GetTexture, so callers can find the file a given URL is stored
        /// under.
        /// </summary>
        public string TranslateRemotePathToLocalCachePath(string remoteTextureUrl)
        {
            return GetLocalPathForRemote(remoteTextureUrl);
        }

        /// <summary>
        /// fileName is treated as a name inside the cache directory, not as a URL. The web platform
        /// never reports a file as cached.
        /// </summary>
        public bool IsFileCached(string fileName)
        {
            if(string.IsNullOrEmpty(fileName))
                return false;
            
            if(RuntimePlatformHelper.IsWeb)
                return false;

            string localTexturePath = GetLocalPathForFile(fileName);
            return IsFileCachedLocaly(localTexturePath);
        }

        /// <summary>
        /// Path.Combine returns fileName unchanged if it is already a rooted path.
        /// </summary>
        public string GetLocalPathForFile(string fileName)
        {
            string cacheDirectoryPath = GetCacheDirectoryPath();
            string localFilePath = Path.Combine(cacheDirectoryPath, fileName);
            
            return localFilePath;
        }
        
        /// <summary>
        /// Encodes the texture to PNG and overwrites any existing file. Null or empty input and web
        /// builds do nothing, and I/O errors are logged rather than thrown.
        /// </summary>
        public void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath)
        {
            if(RuntimePlatformHelper.IsWeb)
                return;
            
            if(texture2D == null || string.IsNullOrEmpty(localTexturePath))
                return;

            try
            {
                if (File.Exists(localTexturePath))
                {
                    File.Delete(localTexturePath);
                }

                File.WriteAllBytes(localTexturePath, texture2D.EncodeToPNG());
            }
            catch (System.Exception e)
            {
                LogException(string.Format("Error occured during accessing file {0}", localTexturePath), e);
            }
        }

        public bool CanCacheLocaly
        {
            get { return true; }
        }

        public int CachingPeriodInDays
        {
            get
            {
                return CACHE_DAYS;
            }
        }

        #endregion

        /// <summary>
        /// Picks the branch from the cached flag computed in GetTexture, not from a fresh existence
        /// check.
        /// </summary>
        private IEnumerator GetTextureInternal(
            string remoteTextureUrl, string localTexturePath, bool isCachedLocaly, 
            Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            if (isCachedLocaly)
            {
                yield return StartCoroutineInternal(LoadFileFromLocalCache (
                    loadCallback, localTexturePath, timeoutSeconds, fallbackTexture));
            }
            else 
            {
                yield return StartCoroutineInternal(LoadAndCacheFileFromRemoteSource (
                    loadCallback, remoteTextureUrl, localTexturePath, timeoutSeconds, fallbackTexture));
            }
        }

        /// <summary>
        /// Lists the cache directory, creating it if it is absent, and deletes each file whose last
        /// access time is before the cutoff. A file that cannot be read or deleted is logged and
        /// skipped, so one failure does not stop the rest. The reported count covers successful
        /// deletions only.
        /// </summary>
        private void ClearCachedFilesThreadBody(object dateToDeleteParam)
        {
            int removedCount = 0;

            DateTime dateToDelete = (DateTime)dateToDeleteParam;
            string textureDirectoryPath = _cacheDirectoryPath;
            string[] filePaths = LoadFilesFromCacheFolder(textureDirectoryPath);
            foreach (var path in filePaths)
            {
                FileInfo fileInfo = null;
                try
                {
                    fileInfo = new FileInfo(path);
                }
                catch (Exception e)
                {
                    LogException(string.Format("Can't get access to cached file: {0}", path), e);
                    continue;
                }

                if (fileInfo.LastAccessTime < dateToDelete)
                {
                    try
                    {
                        File.Delete(path);
                        removedCount ++;
                    }
                    catch (Exception e)
                    {
                        LogException(string.Format("Can't delete cached file: {0}", path), e);
                    }
                }
            }

            // Cleared after use so a later run cannot report to an earlier caller.
            if (_clearCachedFilesResultCallback != null)
            {
                _clearCachedFilesResultCallback.SafeInvoke(removedCount);
                _clearCachedFilesResultCallback = null;
            }
        }

        /// <summary>
        /// Null until the first prune has started, which means not busy.
        /// </summary>
        private bool CheckIsBusyWithCleaning()
        {
            if (_lastClearThread == null)
            {
                return false;
            }
            return _lastClearThread.IsAlive;
        }

        private IEnumerator LoadFileFromLocalCache(
            Action<Texture2D, bool> resultCallback, string localTexturePath, 
            float timeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            bool wasTextureLoaded = false;

            LogTrace(string.Format("DesktopFileCacheManager:: Load localy cached texture: {0}", localTexturePath));
            
            var textureUtils = global::MideRel.JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl("file://" + localTexturePath, (t, l) => 
            {
                resultTexture = t;
                wasTextureLoaded = l;
                
                // Refreshing the stamp restarts this file's retention window for
                // ClearCachedFilesThreadBody.
                UpdateLastAccessTimeForFile(localTexturePath, DateTime.Now);
                
                LogTrace(string.Format("DesktopFileCacheManager:: Texture {0} loaded from cache", localTexturePath));
            }, timeoutSeconds, fallbackTexture));
            
            resultCallback.SafeInvoke(resultTexture, wasTextureLoaded);
        }

        /// <summary>
        /// Loads from the remote URL, and only a load reported as successful is stored, under the
        /// path derived in GetTexture.
        /// </summary>
        private IEnumerator LoadAndCacheFileFromRemoteSource(
            Action<Texture2D, bool> resultCallback, 
            string textureRemoteUrl, string localFilePath, 
            float timeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            bool wasTextureLoaded = false;

            LogTrace(string.Format("DesktopFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl));
            
            var textureUtils = global::MideRel.JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl(textureRemoteUrl, (t, l) => 
            {
                resultTexture = t;
                wasTextureLoaded = l;

                if (wasTextureLoaded)
                {
                    StoreTextureInLocalCache(
                        resultTexture, localFilePath);
                }
                
                LogTrace(string.Format("DesktopFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl));
            }, timeoutSeconds, fallbackTexture));
            
            resultCallback.Invoke(resultTexture, wasTextureLoaded);
        }

        /// <summary>
        /// Writes the access time explicitly because pruning is based on this value. A missing file
        /// returns silently, and errors are logged.
        /// </summary>
        private void UpdateLastAccessTimeForFile(string filePath, DateTime accessTime)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return;
                }

                FileInfo fileInfo = new FileInfo(filePath);
                fileInfo.LastAccessTime = accessTime;
                fileInfo.Refresh();
            }
            catch (System.Exception e)
            {
                LogException(string.Format("Can't update LastAccessTime for file {0}", filePath), e);
            }
        }

        private bool IsFileCachedLocaly(string fullTextureLocalPath)
        {
            return File.Exists(fullTextureLocalPath);
        }

        private string GetLocalPathForRemote(string textureUrl)
        {
            var fileName = GetFileNameForUri(textureUrl);
            var cacheDirectoryPath = GetCacheDirectoryPath();
            var localTexturePath = Path.Combine(cacheDirectoryPath, fileName);
            return localTexturePath;
        }

        /// <summary>
        /// The hash covers the whole raw URL string, including any query, so same-named files from
        /// different URLs stay apart. For example, ".../img/a.png" becomes 32 uppercase hex digits
        /// followed by "_a.png": MD5 gives 16 bytes, BitConverter writes them as dash-separated
        /// pairs, and Replace removes the dashes. The Uri object is used only to take the file name
        /// from LocalPath.
        /// </summary>
        private string GetFileNameForUri(string uri)
        {
            try
            {
                var uriObj = new Uri(uri);
                var uriHash = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(uri))).Replace("-", string.Empty);
                var localFilePath = uriHash + "_" + Path.GetFileName(uriObj.LocalPath);
                return localFilePath;
            }
            catch (Exception e)
            {
                LogException(string.Format("Can't get file name from texture URI: {0}", uri), e);
            }
            return string.Empty;
        }

        /// <summary>
        /// iPhone and Windows players use temporaryCachePath, while Android and every other
        /// platform use persistentDataPath. GetFullPath turns the result into an absolute path.
        /// </summary>
        private string GetCacheDirectoryPath()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    {
                        return Path.GetFullPath(Application.persistentDataPath);
                    }

                case RuntimePlatform.IPhonePlayer:
                    {
                        return Path.GetFullPath(Application.temporaryCachePath);
                    }
                
                case RuntimePlatform.WindowsPlayer:
                    {
                        return Path.GetFullPath(Application.temporaryCachePath);
                    }
                
                default:
                {
                    return Path.GetFullPath(Application.persistentDataPath);
                }
            }
        }

        /// <summary>
        /// Any failure returns an empty array, so a prune run then deletes nothing and reports 0.
        /// </summary>
        private string[] LoadFilesFromCacheFolder(string folder)
        {
            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return Directory.GetFiles(folder);
            }
            catch (Exception e)
            {
                LogException(string.Format("Can't load files from cache folder {0}", folder), e);
            }
            return new string[0];
        }
    }
}
