using System;
using System.Collections;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
    public interface IFileCacheManager
    {
        bool CanCacheLocaly { get; }

        int CachingPeriodInDays { get; }

        IEnumerator GetTexture(string remoteTextureUrl, Action<Texture2D, bool> loadCallback, float timeoutSeconds = 5, Texture2D fallbackTexture = null);

        void ClearCachedFiles(int daysFileReminingInCache, Action<int> resultCallback);

        bool IsFileCached(string fileName);

        string GetLocalPathForFile(string fileName);

        void StoreTextureInLocalCache(Texture2D texture2D, string localTexturePath);
    }
}
