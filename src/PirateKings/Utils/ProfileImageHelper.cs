using System;
using MideRel;
using UnityEngine;

namespace PirateKings.Utils
{
    public static class ProfileImageHelper
    {
        public static void GetFacebookProfileImage(string scopedId, Action<Sprite, string> callback)
        {
            JellyServiceLocator.PirateKingsFacebook.LoadProfilePictureForScopedId(scopedId, textureData =>
            {
                Sprite sprite = textureData.DidLoad ? ToSprite(textureData.Texture) : null;
                callback(sprite, scopedId);
            });
        }

        public static void GetPlayerAvatar(string pirateAvatarId, Action<Sprite> callback)
        {
            var inventory = JellyServiceLocator.PirateAvatarsInventory;
            if (!inventory.IsAvatarExists(pirateAvatarId))
            {
                pirateAvatarId = inventory.DefaultPirateAvatarId;
            }

            inventory[pirateAvatarId].GetIconsVisualDataAsync((callResult, visualData) =>
            {
                callback(visualData != null ? visualData.PirateFaceSprite : null);
            });
        }

        private static Sprite ToSprite(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
