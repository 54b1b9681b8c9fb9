/*
 * Holds the image URLs of a promotional popup and downloads their textures through the file cache
 * manager. The two factories decide whether a button image is used. Download fetches the content
 * texture, then the button texture unless NoButton is set, one after the other on the supplied
 * coroutine service. The callback gets false on the first failed fetch, or true once every needed
 * texture is stored in the texture properties.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PirateKings.Framework.DataTypes
{
    public class PromoPopupContentData
    {
        private const float DEFAULT_DOWNLOAD_TIMEOUT = 5;

        private readonly string _contentImageUrl;
        private readonly string _buttonImageUrl;
        private readonly bool _noButton;
        /// <summary>
        /// Runs the nested fetch coroutines. Download itself is an iterator and must also be run as
        /// a coroutine.
        /// </summary>
        private readonly ICoroutineService _coroutineService;

        public Texture2D ContentImageTexture
        {
            get;
            private set;
        }

        public Texture2D ButtonImageTexture
        {
            get;
            private set;
        }

        public string ContentImageUrl
        {
            get { return _contentImageUrl; }
        }

        public string ButtonImageUrl
        {
            get { return _buttonImageUrl; }
        }

        private ICoroutineService CoroutineService
        {
            get
            {
                return _coroutineService;
            }
        }

        public bool NoButton
        {
            get
            {
                return _noButton;
            }
        }

        private PromoPopupContentData(ICoroutineService coroutineService, string contentImageUrl, string buttonImageUrl, bool noButton)
        {
            _coroutineService = coroutineService;
            _contentImageUrl = contentImageUrl;
            _buttonImageUrl = buttonImageUrl;
            _noButton = noButton;
        }

        public static PromoPopupContentData CreateNoButton(ICoroutineService coroutineService, string contentImageUrl)
        {
            // No-button data keeps an empty button URL, which Download never fetches.
            return new PromoPopupContentData(coroutineService, contentImageUrl, string.Empty, true);
        }

        public static PromoPopupContentData CreateWithButton(ICoroutineService coroutineService, string contentImageUrl, string buttonImageUrl)
        {
            return new PromoPopupContentData(coroutineService, contentImageUrl, buttonImageUrl, false);
        }

        public IEnumerator Download(Action<bool, PromoPopupContentData> callback, float timeout = DEFAULT_DOWNLOAD_TIMEOUT)
        {
            // Set inside the fetch callbacks, because a lambda cannot end this coroutine itself.
            // It is checked after each fetch so the coroutine can stop early.
            bool loadingShouldBeBroken = false;

            // Yields on the started fetch before checking its result.
            yield return CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_contentImageUrl,
                (texture, callResult) =>
                {
                    if (!callResult)
                    {
                        // The failure is reported here, and the flag then stops the coroutine
                        // before any further fetch or success report.
                        callback.SafeInvoke(false, this);
                        loadingShouldBeBroken = true;
                        return;
                    }

                    ContentImageTexture = texture;
                }, DEFAULT_DOWNLOAD_TIMEOUT));

            if (loadingShouldBeBroken)
            {
                yield break;
            }

            // Without a button only the content texture is needed, so success is reported here and
            // ButtonImageTexture stays null.
            if (NoButton)
            {
                callback.SafeInvoke(true, this);
                yield break;
            }

            yield return CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_buttonImageUrl,
                (texture, callResult) =>
                {
                    if (!callResult)
                    {
                        callback.SafeInvoke(false, this);
                        loadingShouldBeBroken = true;
                        return;
                    }

                    ButtonImageTexture = texture;
                }, DEFAULT_DOWNLOAD_TIMEOUT));

            if (loadingShouldBeBroken)
            {
                yield break;
            }

            // Reached only when both fetches finished without a reported failure.
            callback.SafeInvoke(true, this);
        }
    }
}
