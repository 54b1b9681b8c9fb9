using System;
using System.Collections;
using UnityEngine;

namespace MideRel.Textures
{
    public interface ITextureUtils
    {
        /// <summary>
        /// Loads a texture from a url.
        /// </summary>
        /// <param name="textureUrl">Url of texture to download</param>
        /// <param name="loadCallback">Callback to return the loaded texture to. Must be a method of type Action&lt;Texture2D, bool&gt;</param>
        /// <param name="maxTimeoutSeconds">Optional timeout value</param>
        /// <param name="fallbackTexture">Fallback texture to use if texture cannot be retrieved (otherwise will
        /// return null texture) </param>
        IEnumerator LoadTextureFromUrl(string textureUrl, Action<Texture2D, bool> loadCallback, float maxTimeoutSeconds = 5, Texture2D fallbackTexture = null);
    }
}
