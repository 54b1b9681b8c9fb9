/*
 * Loads textures from a local file cache when a copy exists, or from the web otherwise. Newly
 * downloaded textures are written back to the cache. GetTexture handles one URL.
 * GetTextureWithIdentifier wraps it and tags the result with its index, and turns a failed or null
 * result into a fallback entry. The two GetTextures overloads start one tagged loader per URL
 * through JBMonoHelper, limit how many run at once with a shared counter, and place each result
 * into its slot from the GotValue callback. They wait until every slot is filled, then deliver a
 * TexturesLoadData either as the last yielded value or through a callback.
 */
using System;
using System.Collections;
using MideRel.Coroutines;
using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.Extensions;
using MideRel.Logs;
using MideRel.Textures.Composites;
using MideRel.Utils;
using PirateKings.Managers.Caching;
using UnityEngine;

namespace MideRel.Textures {
    /// <summary>
    /// Texture cache manager for loading textures from cache or the web.
    /// </summary>
    public static class JellyTextureCacheManager {
        #region Public Methods

        /// <summary>
        /// Delivers its result as the final yielded TexturesLoadData, which a wrapping
        /// JellyCoroutine exposes as its Value. Result arrays follow the URL order, not completion
        /// order. cachedTextureFileNames is read at the same indices as the URLs.
        /// </summary>
        public static IEnumerator GetTextures(string[] textureURLs, string[] cachedTextureFileNames,
                                              float timeoutSeconds = 5f,
                                              Texture2D fallbackTexture = null, bool loadFromWebIfNotCachced = true,
                                              int maxTextureLoadingAtOnce = 1) {
            // A limit below one would let no load start, so it is rejected along with a null or
            // empty URL list.
            if (textureURLs == null || textureURLs.Length == 0 || maxTextureLoadingAtOnce < 1) {
                throw new Exception("GetTextures: Received invalid parameters.");
            }

            // Both arrays are filled by the callbacks below, so entries appear as loads finish
            // rather than in URL order.
            var textures = new Texture2D[textureURLs.Length];
            var didLoad = new bool[textureURLs.Length];

            // Starts count up here and callbacks count down, which is how the loop and the
            // callbacks share the current in-flight count. loadedTextures only rises and marks
            // completion.
            int loadingTextures = 0;
            int loadedTextures = 0;

            for (int textureIndex = 0; textureIndex < textureURLs.Length; textureIndex++) {
                // Waits frame by frame until enough running loads have finished and the counter
                // has dropped back to the limit.
                while (loadingTextures > maxTextureLoadingAtOnce)
                {
                    yield return new WaitForFrame();
                }

                loadingTextures++;

                JellyCoroutine<TextureLoadDataWithIdentifier> coroutine =
                    JBMonoHelper.HelperGameObject.StartJellyCoroutine<TextureLoadDataWithIdentifier>(
                                                                                                     GetTextureWithIdentifier(
                                                                                                                              textureURLs[
                                                                                                                                                  textureIndex],
                                                                                                                              cachedTextureFileNames[
                                                                                                                                                         textureIndex],
                                                                                                                              timeoutSeconds,
                                                                                                                              fallbackTexture,
                                                                                                                              loadFromWebIfNotCachced,
                                                                                                                              textureIndex));

                // Each load runs as its own coroutine, so this callback is the only place results
                // are recorded and the counters released.
                coroutine.GotValue += data => {
                                          loadingTextures--;
                                          loadedTextures++;

                                          // The identifier is the loop index passed to
                                          // GetTextureWithIdentifier, so the result lands in its
                                          // original slot whatever order the loads complete in.
                                          var index = (int) data.Identifier;
                                          didLoad[index] = data.DidLoad;
                                          textures[index] = data.Texture;
                                      };
            }

            // Polls each frame until a callback has fired for every URL.
            while (loadedTextures < textureURLs.Length) {
                yield return null;
            }

            // didLoad tells real loads apart from fallback entries, since both can leave a
            // non-null texture in the array.
            yield return new TexturesLoadData(didLoad, textures);
        }

        /// <summary>
        /// Same scheduling as the overload above, but it waits with plain null yields and hands the
        /// result to resultCallback instead of yielding it.
        /// </summary>
        public static IEnumerator GetTextures(string[] textureUrls, string[] cachedTextureFileNames,
                                              Action<TexturesLoadData> resultCallback,
                                              float timeoutSeconds = 5f, Texture2D fallbackTexture = null,
                                              bool loadFromWebIfNotCached = true,
                                              int maxTexturesLoadingAtOnce = 1) {
            if (textureUrls == null || textureUrls.Length == 0 || maxTexturesLoadingAtOnce < 1) {
                throw new Exception("GetTextures: Received invalid parameters.");
            }

            var textures = new Texture2D[textureUrls.Length];
            var didLoad = new bool[textureUrls.Length];

            int loadingTextures = 0;
            int loadedTextures = 0;

            for (int textureIndex = 0; textureIndex < textureUrls.Length; textureIndex++) {
                while (loadingTextures > maxTexturesLoadingAtOnce)
                {
                    yield return null;
				}

                loadingTextures++;

                JellyCoroutine<TextureLoadDataWithIdentifier> coroutine =
                    JBMonoHelper.HelperGameObject.StartJellyCoroutine<TextureLoadDataWithIdentifier>(
                                                                                                     GetTextureWithIdentifier(
                                                                                                                              textureUrls[
                                                                                                                                             textureIndex],
                                                                                                                              cachedTextureFileNames[
                                                                                                                                                         textureIndex],
                                                                                                                              timeoutSeconds,
                                                                                                                              fallbackTexture,
                                                                                                                              loadFromWebIfNotCached,
                                                                                                                              textureIndex));

                coroutine.GotValue += data => {
                                          loadingTextures--;
                                          loadedTextures++;

                                          var index = (int) data.Identifier;
                                          didLoad[index] = data.DidLoad;
                                          textures[index] = data.Texture;
                                      };
            }

            while (loadedTextures < textureUrls.Length) {
                yield return null;
            }

            // The result is delivered only after every slot has been recorded by a callback.
            resultCallback.SafeInvoke(new TexturesLoadData(didLoad, textures));
        }

        /// <summary>
        /// Wraps GetTexture so the scheduler can tell which slot a result belongs to. The
        /// identifier is passed through unchanged and read back as an int index.
        /// </summary>
        private static IEnumerator GetTextureWithIdentifier(string textureURL,
                                                            string cachedTextureFileName,
                                                            float timeoutSeconds = 5f,
                                                            Texture2D fallbackTexture = null,
                                                            bool loadFromWebIfNotCachced = true,
                                                            object identifier = null) {
            JellyCoroutine<TextureLoadData> coroutine =
                new JellyCoroutine<TextureLoadData>(GetTexture(textureURL, cachedTextureFileName,
                                                               timeoutSeconds, fallbackTexture,
                                                               loadFromWebIfNotCachced));


            yield return coroutine;


            // An exception or a missing value becomes a not-loaded entry carrying the fallback
            // texture, so a failed URL still yields a result for its slot.
            if (coroutine.Exception != null || coroutine.Value == null) {
                yield return new TextureLoadDataWithIdentifier(identifier, false, fallbackTexture);
                yield break;
            }

            yield return new TextureLoadDataWithIdentifier(identifier, coroutine.Value.DidLoad, coroutine.Value.Texture);
        }

        /// <summary>
        /// An enumerator for getting texture from cache or web.
        /// </summary>
        public static IEnumerator GetTexture(string textureURL, string cachedTextureFileName,
                                             float timeoutSeconds = 5f,
                                             Texture2D fallbackTexture = null, bool loadFromWebIfNotCachced = true) {
            // A null or empty URL gives the fallback texture with DidLoad false, without checking
            // the cache or the network.
            if (String.IsNullOrEmpty(textureURL)) {
                yield return new TextureLoadData(false, fallbackTexture);
                yield break;
            }

            // The local path is computed before the cache check so the same path can serve both a
            // cache read and a later cache write.
            IFileCacheManager cacheManager = JellyServiceLocator.FileCacheManager;

            bool isFileCached = cacheManager.IsFileCached(cachedTextureFileName);
            string localCachedFilePath = cacheManager.GetLocalPathForFile(cachedTextureFileName);

            if (isFileCached) {
                JellyCoroutine<TextureLoadData> loadCoroutine = new JellyCoroutine<TextureLoadData>(JellyTextureUtil.LoadTextureFromUrl(string.Format("file://{0}", localCachedFilePath), timeoutSeconds, fallbackTexture));
                yield return loadCoroutine;

                yield return loadCoroutine.Value;
                yield break;
            }

            JellyLog.Log("No cached image found for '{0}'.", LogLevelType.Trace, textureURL);

            // When web loading is disabled, a cache miss ends with the fallback texture and
            // DidLoad false.
            if (!loadFromWebIfNotCachced) {
                yield return new TextureLoadData(false, fallbackTexture);
                yield break;
            }

            JellyCoroutine<TextureLoadData> loadTextureCoroutine = new JellyCoroutine<TextureLoadData>(JellyTextureUtil.LoadTextureFromUrl(textureURL, timeoutSeconds, fallbackTexture));
            yield return loadTextureCoroutine;

            // Download exceptions are rethrown here. GetTextureWithIdentifier turns them into
            // fallback entries for callers that go through it.
            if (loadTextureCoroutine.Exception != null) {
	            throw loadTextureCoroutine.Exception;
			}

            Texture2D texture = loadTextureCoroutine.Value.Texture;
            // Getting the fallback texture itself back means the download did not produce a new
            // texture. It is reported as not loaded and not cached.
            if (texture == fallbackTexture) {
                yield return new TextureLoadData(false, fallbackTexture);
                yield break;
            }

            // Only a confirmed load is stored, and only when the cache manager allows local
            // caching. Otherwise the texture is still returned but will be downloaded again next
            // time.
            if (loadTextureCoroutine.Value.DidLoad && cacheManager.CanCacheLocaly) {
					cacheManager.StoreTextureInLocalCache(texture, localCachedFilePath);
            }

            yield return new TextureLoadData(true, texture);
		}

		#endregion Public Methods
	}
}
