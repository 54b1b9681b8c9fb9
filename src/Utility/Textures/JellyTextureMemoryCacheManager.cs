/*
 * Keeps downloaded textures in a static, process-wide map keyed by URL and serves later requests
 * for the same URL from that map. There are two entry points: an enumerator meant to run inside a
 * coroutine, whose last yielded item is the TextureLoadData result, and a callback form that
 * starts the download on a shared helper object and caches the result in OnTextureLoaded. Only
 * successful loads are cached, and entries stay until ClearTextureFromCache removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Coroutines;
using MideRel.Extensions;
using MideRel.Logs;
using MideRel.Textures;
using MideRel.Textures.Composites;
using MideRel.Utils;
using UnityEngine;



public static class JellyTextureMemoryCacheManager {
    #region Variables

    private static readonly Dictionary<string, Texture2D> _dictionary;

    #endregion Variables


    #region Constructor

    static JellyTextureMemoryCacheManager() {
        _dictionary = new Dictionary<string, Texture2D>();
    }

    #endregion Constructor


    #region Public Methods

    /// <summary>
    /// An enumerator for getting texture from cache or web.
    /// </summary>
    public static IEnumerator GetTexture(string textureURL, float timeoutSeconds = 15f,
                                         Texture2D fallbackTexture = null, bool loadFromWebIfNotCachced = true) {
        // Empty URLs, and cache misses when web loading is turned off, both return the fallback
        // texture flagged as not loaded.
        if (String.IsNullOrEmpty(textureURL)) {
            yield return new TextureLoadData(false, fallbackTexture);
            yield break;
        }

        if (_dictionary.ContainsKey(textureURL)) {
            yield return new TextureLoadData(true, _dictionary[textureURL]);
            yield break;
        }

        JellyLog.Log("No cached image found for '{0}'.", LogLevelType.Trace, textureURL);

        if (!loadFromWebIfNotCachced) {
            yield return new TextureLoadData(false, fallbackTexture);
            yield break;
        }

        JellyCoroutine<TextureLoadData> loadTextureCoroutine =
            new JellyCoroutine<TextureLoadData>(JellyTextureUtil.LoadTextureFromUrl(textureURL, timeoutSeconds,
                                                                                    fallbackTexture));
        yield return loadTextureCoroutine;

        if (loadTextureCoroutine.Exception != null) {
            JellyLog.Log("Got Error while downloading textures: {0}", LogLevelType.Error,
                         loadTextureCoroutine.Exception.Message);

            yield return new TextureLoadData(false, fallbackTexture);
            yield break;
        }

        Texture2D texture = loadTextureCoroutine.Value.Texture;
        // A result equal to the fallback counts as a failure; when no fallback was passed, a null
        // texture also matches null and is reported as not loaded.
        if (texture == fallbackTexture) {
            yield return new TextureLoadData(false, fallbackTexture);
            yield break;
        }

        // Rechecks the cache because another request for the same URL may have finished and added
        // it during the wait; Add would throw on a duplicate key.
        if (loadTextureCoroutine.Value.DidLoad && !_dictionary.ContainsKey(textureURL)) {
            _dictionary.Add(textureURL, texture);
        }

        yield return new TextureLoadData(true, texture);
    }

    public static void GetTexture(string textureUrl, Action<TextureLoadData> resultCallback,
                                  float timeoutSeconds = 15f, Texture2D fallbackTexture = null,
                                  bool loadFromWebIfNotCached = true) {
        if (String.IsNullOrEmpty(textureUrl)) {
            resultCallback.SafeInvoke(new TextureLoadData(false, fallbackTexture));
            return;
        }

        if (_dictionary.ContainsKey(textureUrl)) {
            resultCallback.SafeInvoke(new TextureLoadData(true, _dictionary[textureUrl]));
            return;
        }

        if (!loadFromWebIfNotCached) {
            resultCallback.SafeInvoke(new TextureLoadData(false, fallbackTexture));
            return;
        }

        JBMonoHelper.HelperGameObject.StartCoroutine(JellyTextureUtil.LoadTextureFromUrl(textureUrl,
                                                                                          (loadData) => OnTextureLoaded(textureUrl, loadData, resultCallback),
                                                                                          fallbackTexture,
                                                                                          timeoutSeconds));
    }

    /// <summary>
    /// Caches only successful loads and rechecks the key because requests for one URL can overlap;
    /// unlike the enumerator, it passes on a result equal to the fallback without treating it as a
    /// failure.
    /// </summary>
    private static void OnTextureLoaded(string textureUrl, TextureLoadData textureLoadData, Action<TextureLoadData> resultCallback) {
        if (textureLoadData.DidLoad && !_dictionary.ContainsKey(textureUrl)) {
            _dictionary.Add(textureUrl, textureLoadData.Texture);
        }

        resultCallback?.Invoke(textureLoadData);
    }

    public static void ClearTextureFromCache(string textureURL) {
        // Removing an unknown URL does nothing, and the texture object itself is not destroyed
        // here.
        _dictionary.Remove(textureURL);
    }

    #endregion Public Methods
}
