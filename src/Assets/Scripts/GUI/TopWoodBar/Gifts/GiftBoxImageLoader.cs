/*
 * Loads a gift thumbnail through the file cache and reports it together with the gift index it was
 * requested for. LoadImageData stores the index and callback, then runs the cache's texture
 * coroutine with OnGetTexture as its completion.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using PirateKings.Managers.Caching;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts {
    public class GiftBoxImageLoader {
        [Inject]
        public IFileCacheManager FileCacheManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        private Action<Sprite, int> _onImageLoaded;
        /// <summary>
        /// Tracks one request at a time, so a second call overwrites the index and callback.
        /// </summary>
        private int _giftIndex;

        public void LoadImageData(int giftIndex, string imgUrl, Action<Sprite, int> onImageLoaded) {
            _giftIndex = giftIndex;
            _onImageLoaded = onImageLoaded;
            CoroutineService.StartCoroutine(FileCacheManager.GetTexture(imgUrl, OnGetTexture, 5f, null));
        }

        private void OnGetTexture(Texture2D texture, bool success) {
            Sprite giftThumbnail = null;
            // On failure the callback still fires, with a null sprite.
            if (success)
            {
                giftThumbnail = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }

            _onImageLoaded.SafeInvoke(giftThumbnail, _giftIndex);
        }
    }
}
