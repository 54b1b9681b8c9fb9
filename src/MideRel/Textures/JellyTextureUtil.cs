using System;
using System.Collections;
using MideRel.Coroutines;
using MideRel.Extensions;
using MideRel.Textures.Composites;
using MideRel.Utils;
using UnityEngine;

namespace MideRel.Textures
{
    public static class JellyTextureUtil
    {
        public static IEnumerator LoadTextureFromUrl(string textureUrl, float timeoutSeconds, Texture2D fallbackTexture)
        {
            var www = new WWW(textureUrl);
            float deadline = Time.realtimeSinceStartup + timeoutSeconds;
            while (!www.isDone && Time.realtimeSinceStartup < deadline)
            {
                yield return null;
            }

            Texture2D texture = null;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                texture = new Texture2D(2, 2);
                if (!texture.LoadImage(www.bytes))
                {
                    texture = null;
                }
            }

            www.Dispose();
            yield return texture != null ? new TextureLoadData(true, texture) : new TextureLoadData(false, fallbackTexture);
        }

        public static IEnumerator LoadTextureFromUrl(string textureUrl, Action<TextureLoadData> resultCallback, Texture2D fallbackTexture, float timeoutSeconds)
        {
            var loadCoroutine = new JellyCoroutine<TextureLoadData>(LoadTextureFromUrl(textureUrl, timeoutSeconds, fallbackTexture));
            yield return loadCoroutine;
            resultCallback.SafeInvoke(loadCoroutine.Value ?? new TextureLoadData(false, fallbackTexture));
        }

        public static IEnumerator LoadTexturesFromUrls(string[] textureUrls, float timeoutSeconds, Texture2D fallbackTexture, int maxTextureLoadingAtOnce)
        {
            var textures = new Texture2D[textureUrls.Length];
            var didLoad = new bool[textureUrls.Length];
            int loadingTextures = 0;

            for (int textureIndex = 0; textureIndex < textureUrls.Length; textureIndex++)
            {
                while (loadingTextures >= maxTextureLoadingAtOnce)
                {
                    yield return null;
                }

                int index = textureIndex;
                var loadCoroutine = new JellyCoroutine<TextureLoadData>(LoadTextureFromUrl(textureUrls[index], timeoutSeconds, fallbackTexture));
                loadCoroutine.GotValue += data =>
                {
                    textures[index] = data.Texture;
                    didLoad[index] = data.DidLoad;
                    loadingTextures--;
                };
                loadingTextures++;
                JBMonoHelper.HelperGameObject.StartCoroutine(loadCoroutine);
            }

            while (loadingTextures > 0)
            {
                yield return null;
            }

            yield return new TexturesLoadData(didLoad, textures);
        }
    }
}
