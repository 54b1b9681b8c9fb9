/*
 * Loads textures from a list of URLs, keeps only the ones that arrived, and packs them into a
 * single JBTextureAtlas. LoadAndPackTextures is a coroutine that starts either the cache-aware
 * loader in JellyTextureCacheManager or a direct URL loader, waits for it, and drops null textures
 * along with their matching keys. It then hands the survivors to PackTextures. The atlas is the
 * final value the coroutine yields, so callers must run it as a value-returning coroutine to
 * receive it.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel.Coroutines;
using MideRel.Logs;
using MideRel.Textures.Composites;
using UnityEngine;

namespace MideRel.Textures {
    public static class JellyTextureAtlasManager {
        /// <summary>
        /// Builds the atlas directly from textures already in memory; keys, when given, are passed
        /// in the same order as the textures.
        /// </summary>
        public static JBTextureAtlas PackTextures(Texture2D[] textures, string[] keys = null, Shader shaderToUse = null) {
            return new JBTextureAtlas(keys, textures, shaderToUse);
        }

        public static IEnumerator LoadAndPackTextures(string[] textureURLs,
                                                      string[] cachedTextureNames,
                                                      string[] keys = null,
                                                      Shader shaderToUse = null,
                                                      float singleTextureLoadTimeout = 5f,
                                                      int maxConcurrentTextureLoad = 1,
                                                      Texture2D fallbackTexture = null,
                                                      bool useCache = true) {
            // Keys are optional, but when given they must pair one-to-one with the URLs, because
            // later filtering indexes keys by texture position. On invalid input it logs a warning
            // and ends without yielding an atlas.
            if (textureURLs == null || textureURLs.Length == 0 ||
                (keys != null && textureURLs.Length != keys.Length)) {
                JellyLog.Log("LoadAndPackTextures: Invalid parameters received!", LogLevelType.Warn);
                yield break;
            }

            JellyCoroutine<TexturesLoadData> loadCoroutine;

            // The cache path looks for a stored copy first, with web fallback enabled. The direct
            // path always downloads.
            if (useCache) {
                loadCoroutine =
                    new JellyCoroutine<TexturesLoadData>(
                        JellyTextureCacheManager.GetTextures(textureURLs,
                                                             cachedTextureNames,
                                                             singleTextureLoadTimeout,
                                                             fallbackTexture,
                                                             true,
                                                             maxConcurrentTextureLoad));
            }
            else {
                loadCoroutine =
                    new JellyCoroutine<TexturesLoadData>(JellyTextureUtil.LoadTexturesFromUrls(textureURLs,
                                                                                              singleTextureLoadTimeout,
                                                                                              fallbackTexture,
                                                                                              maxConcurrentTextureLoad));
            }

            yield return loadCoroutine;

            // A loader failure is rethrown so the caller's coroutine fails, rather than packing an
            // incomplete set.
            if (loadCoroutine.Exception != null) {
                throw loadCoroutine.Exception;
            }

            TexturesLoadData loadData = loadCoroutine.Value;

            var finalizedTextures = new List<Texture2D>();
            var finalizedKeys = new List<string>();

            // Textures and keys are filtered together so the pairs stay aligned. For example,
            // textures [A, null, C] with keys ["a","b","c"] become [A, C] and ["a","c"].
            for (var i = 0; i < loadData.Textures.Length; i++) {
                if (loadData.Textures[i] != null) {
                    finalizedTextures.Add(loadData.Textures[i]);

                    if (keys != null) {
                        finalizedKeys.Add(keys[i]);
                    }
                }
            }

            // The key array stays null when no keys were supplied. The texture array may be empty
            // if every load returned null.
            yield return PackTextures(finalizedTextures.ToArray(), keys == null ? null : finalizedKeys.ToArray(), shaderToUse);
        }
    }
}
