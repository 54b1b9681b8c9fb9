using System;
using System.Collections;

namespace MideRel.Textures
{
    public class TextureUtils : ITextureUtils
    {
        public IEnumerator LoadTextureFromUrl(string textureUrl, Action<UnityEngine.Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5, UnityEngine.Texture2D fallbackTexture = null)
        {
            return JellyTextureUtil.LoadTextureFromUrl(textureUrl, data => loadCallback(data.Texture, data.DidLoad), fallbackTexture, maxTimeoutSeconds);
        }
    }
}
