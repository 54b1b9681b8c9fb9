using System;
using PirateKings.Framework.Services;
using PirateKings.Managers.Caching;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Utils
{
    public static class DynamicImage
    {
        public static void SetDynamicImage(string imageUrl, ICoroutineService coroutineService, IFileCacheManager fileCacheManager, Action<Sprite> imageLoaded)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }

            coroutineService.StartCoroutine(fileCacheManager.GetTexture(imageUrl, (texture, isLoaded) =>
            {
                if (isLoaded && texture != null)
                {
                    imageLoaded(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                }
            }));
        }
    }
}
