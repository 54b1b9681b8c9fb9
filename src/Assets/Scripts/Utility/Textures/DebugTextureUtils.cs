/*
 * Wraps the regular texture loader and delays every load by ten waits of half a second, five
 * seconds in all, before passing the request on unchanged; this delay is fixed and comes on top of
 * the passed timeout.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MideRel.Textures
{
    public class DebugTextureUtils : ITextureUtils
    {
        private ITextureUtils _regularTextureUtils;


        public DebugTextureUtils()
        {
            _regularTextureUtils = new TextureUtils();
        }


        #region Implementation of ITextureUtils

        public IEnumerator LoadTextureFromUrl(string textureUrl, Action<Texture2D, bool> loadCallback,
            float maxTimeoutSeconds = 5f, Texture2D fallbackTexture = null)
        {
            for (int i = 0; i < 10; i++)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return _regularTextureUtils.LoadTextureFromUrl(textureUrl, loadCallback, maxTimeoutSeconds, fallbackTexture);
        }

        #endregion Implementation of ITextureUtils
    }
}
