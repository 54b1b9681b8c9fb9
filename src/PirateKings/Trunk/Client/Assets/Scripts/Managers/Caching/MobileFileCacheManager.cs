using MideRel.Extensions;
using UnityEngine;
using System.Collections;
using PirateKings.Managers.Helpers;

namespace PirateKings.Managers.Caching
{
    public class MobileFileCacheManager : BaseFileCacheManager, IFileCacheManager
    {
        /// <summary>
        /// Exposed through CachingPeriodInDays.
        /// </summary>
        public const int CACHE_DAYS = 7;
        private const string CACHE_SUBFOLDER_NAME = "ckmcash";
        public MobileFileCacheManager()
        {
            // Resolved once here; the cleanup thread reads this field, while GetLocalPathForFile
            // recomputes the same path on every call.
            _cacheDirectoryPath = GetCacheDirectoryPath();
        }
        private bool IsBusyWithCleaning
        {
            get
            {
                return CheckIsBusyWithCleaning();
            }
        }
        /// <summary>
        /// Negative days are clamped to zero, and zero deletes nothing. For example, -3 becomes 0,
        /// the callback receives 0 and no thread starts. With 7, files last accessed more than
        /// seven days before now are deleted.
        /// </summary>
        public void ClearCachedFiles(int daysFileReminingInCache, System.Action<int> resultCallback)
        {
            daysFileReminingInCache = System.Math.Max(0, daysFileReminingInCache);
            var time = System.TimeSpan.FromDays(daysFileReminingInCache);
            // A request made while an earlier cleanup thread is still alive is not queued: it
            // reports 0 deleted files at once.
            if (IsBusyWithCleaning)
            {
                LogTrace("MobileFileCacheManager is already busy with cleaning cached files");
                resultCallback.SafeInvoke(0);
                return;
            }
            // make sure we aren't removing any data
            if (System.TimeSpan.Zero == time)
            {
                resultCallback.SafeInvoke(0);
                return;
            }
            var dateToDelete = System.DateTime.Now - time;
            // Stored for the thread body, which invokes it once with the count and sets it back to
            // null.
            _clearCachedFilesResultCallback = resultCallback;
            // The thread is kept so that IsBusyWithCleaning can test IsAlive; GetTexture waits on
            // that test.
            _lastClearThread = Loom.StartSingleThread(ClearCachedFilesThreadBody, dateToDelete, System.Threading.ThreadPriority.Normal, true);
        }
        public IEnumerator GetTexture(string remoteTextureUrl, System.Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            if (string.IsNullOrEmpty(remoteTextureUrl))
            {
                var exception = new System.ArgumentNullException("remoteTextureUrl");
                LogException(exception.Message, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }
            // Only absolute, well-formed URIs pass, so the Uri constructor in GetFileNameForUri
            // normally sees valid input.
            if (!System.Uri.IsWellFormedUriString(remoteTextureUrl, System.UriKind.Absolute))
            {
                var errorMessage = string.Format("Remote texture URI isn't formated properly: {0}", remoteTextureUrl);
                var exception = new System.ArgumentException(errorMessage);
                LogException(errorMessage, exception);
                loadCallback.SafeInvoke(null, false);
                yield break;
            }
            var localTexturePath = GetLocalPathForRemote(remoteTextureUrl);
            var isCachedLocaly = IsFileCachedLocaly(localTexturePath);
            // Yields one frame at a time until any cleanup thread has finished, so a load does not
            // start while files are being deleted.
            while (IsBusyWithCleaning)
            {
                yield return null;
            }
            LogTrace(string.Format("MobileFileCacheManager:: loading texture: {0}, cached: {1}", remoteTextureUrl, isCachedLocaly));
            yield return StartCoroutineInternal(GetTextureInternal(remoteTextureUrl, localTexturePath, isCachedLocaly, loadCallback, timeoutSeconds, fallbackTexture));
        }
        public string TranslateRemotePathToLocalCachePath(string remoteTextureUrl)
        {
            return GetLocalPathForRemote(remoteTextureUrl);
        }
        public bool IsFileCached(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // On web builds nothing is reported as cached, and StoreTextureInLocalCache writes
            // nothing.
            if (RuntimePlatformHelper.IsWeb)
            {
                return false;
            }
            var localFilePath = GetLocalPathForFile(fileName);
            return IsFileCachedLocaly(localFilePath);
        }
        public string GetLocalPathForFile(string fileName)
        {
            var folder = GetCacheDirectoryPath();
            var filePath = System.IO.Path.Combine(folder, fileName);
            return filePath;
        }
        public void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath)
        {
            if (RuntimePlatformHelper.IsWeb)
            {
                return;
            }
            if (texture2D == null || string.IsNullOrEmpty(localTexturePath))
            {
                return;
            }
            try
            {
                // Any existing copy is removed first, so the file holds only the newly encoded PNG
                // bytes.
                if (System.IO.File.Exists(localTexturePath))
                {
                    System.IO.File.Delete(localTexturePath);
                }

                System.IO.File.WriteAllBytes(localTexturePath, texture2D.EncodeToPNG());
            }
            catch (System.Exception exception)
            {
                LogException(string.Format("Error occured during accessing file {0}", localTexturePath), exception);
            }
        }
        public bool CanCacheLocaly
        {
            get
            {
                return true;
            }
        }
        public int CachingPeriodInDays
        {
            get
            {
                return CACHE_DAYS;
            }
        }
        /// <summary>
        /// Picks the disk path or the download path from the cache check that GetTexture made
        /// before it waited.
        /// </summary>
        IEnumerator GetTextureInternal(string remoteTextureUrl, string localTexturePath, bool isCachedLocaly, System.Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            if (isCachedLocaly)
            {
                yield return StartCoroutineInternal(LoadFileFromLocalCache(loadCallback, localTexturePath, timeoutSeconds, fallbackTexture));
            }
            else
            {
                yield return StartCoroutineInternal(LoadAndCacheFileFromRemoteSource(loadCallback, remoteTextureUrl, localTexturePath, timeoutSeconds, fallbackTexture));
            }
        }
        /// <summary>
        /// Runs on the thread started by ClearCachedFiles. Each file whose LastAccessTime is
        /// earlier than the cutoff is deleted. A file that can't be inspected or deleted is logged
        /// and skipped, so one bad file doesn't stop the loop.
        /// </summary>
        private void ClearCachedFilesThreadBody(object dateToDeleteParam)
        {
            try
            {
                var numberOfDeletedFiles = 0;
                var dateToDelete = (System.DateTime)dateToDeleteParam;
                var folder = _cacheDirectoryPath;
                // Returns an empty array when the folder had to be created or could not be read,
                // and the callback then receives 0.
                var filesPathes = LoadFilesFromCacheFolder(folder);
                foreach (var filePath in filesPathes)
                {
                    System.IO.FileInfo fileInfo = null;
                    try
                    {
                        fileInfo = new System.IO.FileInfo(filePath);
                    }
                    catch (System.Exception exception)
                    {
                        LogException(string.Format("Can't get access to cached file: {0}", filePath), exception);
                        continue;
                    }
                    // This compares against LastAccessTime, which LoadFileFromLocalCache refreshes
                    // on each disk load, so textures still in use stay cached.
                    if (fileInfo.LastAccessTime < dateToDelete)
                    {
                        try
                        {
                            System.IO.File.Delete(filePath);
                            numberOfDeletedFiles += 1;
                        }
                        catch (System.Exception exception)
                        {
                            LogException(string.Format("Can't delete cached file: {0}", filePath), exception);
                        }
                    }
                }
                // The callback is invoked from this thread body rather than from the caller of
                // ClearCachedFiles.
                if (_clearCachedFilesResultCallback != null)
                {
                    _clearCachedFilesResultCallback.SafeInvoke(numberOfDeletedFiles);
                    _clearCachedFilesResultCallback = null;
                }
            }
            catch (System.Exception exception)
            {
                Debugger.Log("Can't delete one of the cached files. Error: " + exception.Message, Debugger.LogLevelType.Log);
            }
        }
        private bool CheckIsBusyWithCleaning()
        {
            // Null until the first cleanup starts, which counts as not busy.
            if (_lastClearThread == null)
            {
                return false;
            }
            return _lastClearThread.IsAlive;
        }
        /// <summary>
        /// The result variables start as null and false, and the lambda fills them when the texture
        /// loader reports back. Once the inner coroutine finishes, the values are forwarded to the
        /// caller.
        /// </summary>
        private IEnumerator LoadFileFromLocalCache(System.Action<Texture2D, bool> resultCallback, string localTexturePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("MobileFileCacheManager:: Load localy cached texture: {0}", localTexturePath));
            var textureUtils = global::MideRel.JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl("file://" + localTexturePath, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                // Resets the age that ClearCachedFilesThreadBody tests, so a file read from disk
                // counts as freshly used.
                UpdateLastAccessTimeForFile(localTexturePath, System.DateTime.Now);
                LogTrace(string.Format("MobileFileCacheManager:: Texture {0} loaded from cache", localTexturePath));
            }, timeoutSeconds, fallbackTexture));
            resultCallback.SafeInvoke(resultTexture, wasTextureLoaded);
        }
        private IEnumerator LoadAndCacheFileFromRemoteSource(System.Action<Texture2D, bool> resultCallback, string textureRemoteUrl, string localFilePath, float timeoutSeconds = 5, Texture2D fallbackTexture = null)
        {
            Texture2D resultTexture = null;
            var wasTextureLoaded = false;
            LogTrace(string.Format("MobileFileCacheManager:: Load remotely hosted texture: {0}", textureRemoteUrl));
            var textureUtils = global::MideRel.JellyServiceLocator.TextureUtils;
            yield return StartCoroutineInternal(textureUtils.LoadTextureFromUrl(textureRemoteUrl, (t, l) =>
            {
                resultTexture = t;
                wasTextureLoaded = l;
                // A result is written to disk only when the loader flags it as loaded.
                if (wasTextureLoaded)
                {
                    StoreTextureInLocalCache(resultTexture, localFilePath);
                }
                LogTrace(string.Format("MobileFileCacheManager:: Texture {0} loaded from remote source", textureRemoteUrl));
            }, timeoutSeconds, fallbackTexture));
            resultCallback(resultTexture, wasTextureLoaded);
        }
        private void UpdateLastAccessTimeForFile(string filePath, System.DateTime accessTime)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return;
                }
                var fileInfo = new System.IO.FileInfo(filePath);
                // Refresh reloads the FileInfo state after the timestamp is set.
                fileInfo.LastAccessTime = accessTime;
                fileInfo.Refresh();
            }
            catch (System.Exception exception)
            {
                LogException(string.Format("Can't update LastAccessTime for file {0}", filePath), exception);
            }
        }
        private bool IsFileCachedLocaly(string fullTextureLocalPath)
        {
            return System.IO.File.Exists(fullTextureLocalPath);
        }
        private string GetLocalPathForRemote(string textureUrl)
        {
            var textureName = GetFileNameForUri(textureUrl);
            var localPath = GetLocalPathForFile(textureName);
            return localPath;
        }
        /// <summary>
        /// The name is the MD5 of the whole URL as 32 hex characters (BitConverter's dashes
        /// removed), then "_" and the last path segment. A URL whose path is /img/a.png with query
        /// ?x=1 becomes "&lt;hash&gt;_a.png". The query changes the hash but not the visible name.
        /// On failure, the error is logged and an empty name is returned.
        /// </summary>
        private string GetFileNameForUri(string uri)
        {
            try
            {
                var textureUri = new System.Uri(uri);
                var uriHash = System.BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(uri))).Replace("-", string.Empty);
                var imageFileName = uriHash + "_" + System.IO.Path.GetFileName(textureUri.LocalPath);
                return imageFileName;
            }
            catch (System.Exception exception)
            {
                LogException(string.Format("Can't get file name from texture URI: {0}", uri), exception);
            }
            return string.Empty;
        }
        private string GetCacheDirectoryPath()
        {
            string path = string.Empty;
            // iOS uses the temporary cache path; Android and every other platform use the
            // persistent data path. The subfolder is appended in each case.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    {
                        path = Application.persistentDataPath;
                        break;
                    }
                case RuntimePlatform.IPhonePlayer:
                    {
                        path = Application.temporaryCachePath;
                        break;
                    }
                default:
                    {
                        path = Application.persistentDataPath;
                        break;
                    }
            }
            path = System.IO.Path.Combine(path, CACHE_SUBFOLDER_NAME);
            // GetFullPath turns the combined path into an absolute path.
            return System.IO.Path.GetFullPath(path);
        }
        private string[] LoadFilesFromCacheFolder(string folder)
        {
            try
            {
                // Creates the cache folder on first use, which is the only place this class
                // creates it.
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                return System.IO.Directory.GetFiles(folder);
            }
            catch (System.Exception exception)
            {
                LogException(string.Format("Can't load files from cache folder {0}", folder), exception);
            }
            return new string[] { };
        }
        /// <summary>
        /// Last cleanup thread started, or null. Checked by CheckIsBusyWithCleaning.
        /// </summary>
        private System.Threading.Thread _lastClearThread;
        /// <summary>
        /// Set by ClearCachedFiles, read and cleared by the thread body.
        /// </summary>
        private System.Action<int> _clearCachedFilesResultCallback;
        private readonly string _cacheDirectoryPath;
    }
}
