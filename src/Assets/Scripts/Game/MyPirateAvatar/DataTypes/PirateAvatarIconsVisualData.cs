/*
 * Holds one avatar's visual assets, built from an icon bundle package. The constructor makes a
 * face sprite and a face material from copies of the service-located templates. The in-bucket
 * picture is built in two ways. A remote bundle gets a sprite and a textured material straight
 * away. A local bundle keeps the package's sprite and gets its material texture built lazily, the
 * first time PirateInBucketMaterial is read.
 */
using MideRel;
using PirateKings.Game.MyPirateAvatar.BundleManager;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public class PirateAvatarIconsVisualData
    {
        private readonly Vector2 DefaultSpritePivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is the size of the region copied out of a local sprite's texture when the in-bucket
        /// texture is built.
        /// </summary>
        private readonly Vector2 AvatarinBucketTextureSize = new Vector2(100, 100);

        private Material _remotePirateInBucketMaterial;
        private Material _localPirateInBucketMaterial;
        private Texture2D _localPirateInBucketTexture;

        public string AvatarId { get; private set; }

        public Texture2D PirateFlagTexture { get; private set; }

        public Sprite PirateFaceSprite { get; private set; }

        public Sprite PirateInBucketSprite { get; private set; }

        public Material PirateFaceMaterial { get; private set; }

        public Material PirateInBucketMaterial
        {
            get
            {
                if(IsLocalBundle)
                {
                    return GetLocalPirateInBucketMaterial();
                }
                return _remotePirateInBucketMaterial;
            }
        }

        public bool IsLocalBundle
        {
            get; 
            private set;
        }

        public PirateAvatarIconsVisualData(string avatarId, PirateAvatarIconsBundlePackage package)
        {
            var faceMaterialTemplate = JellyServiceLocator.AvatarMaterials.MyPirateAvatarFaceMaterial;
            var bodyMaterialTemplate = JellyServiceLocator.AvatarMaterials.MyPirateAvatarIconsMaterial;

            AvatarId = avatarId;

            PirateFlagTexture = package.PirateFlagTexture;

            PirateFaceSprite = CreateSpriteFromTexture(package.PirateFaceTexture);

            // Copying the template keeps the texture assignment from changing the shared template
            // material.
            PirateFaceMaterial = new Material(faceMaterialTemplate);
            PirateFaceMaterial.mainTexture = package.PirateFaceTexture;

            IsLocalBundle = package.IsLocalBundle;

            if(IsLocalBundle)
            {
                // The local material starts without a texture, which is set in
                // GetLocalPirateInBucketMaterial.
                _localPirateInBucketMaterial = new Material(bodyMaterialTemplate);                
                PirateInBucketSprite = package.LocalPirateInBucketSprite;
            }
            else
            {
                PirateInBucketSprite = CreateSpriteFromTexture(package.PirateInBucketTexture);
                _remotePirateInBucketMaterial = new Material(bodyMaterialTemplate);
                _remotePirateInBucketMaterial.mainTexture = package.PirateInBucketTexture;
            }
        }

        private Material GetLocalPirateInBucketMaterial()
        {
            // The texture is cached, so only the first call copies pixels. For example, with
            // textureRect at (200, 0), it copies pixels x 200–299 and y 0–99.
            if(_localPirateInBucketTexture == null)
            {
                int width = (int)AvatarinBucketTextureSize.x;
                int height = (int)AvatarinBucketTextureSize.y;

                _localPirateInBucketTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);

                var pixels = PirateInBucketSprite.texture.GetPixels((int)PirateInBucketSprite.textureRect.x, (int)PirateInBucketSprite.textureRect.y, width, height);
                _localPirateInBucketTexture.SetPixels(pixels);
                // Apply uploads the copied pixels; without it, the material would show the blank
                // texture.
                _localPirateInBucketTexture.Apply();

                _localPirateInBucketMaterial.mainTexture = _localPirateInBucketTexture;
            }
            return _localPirateInBucketMaterial;
        }

        private Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            // Uses the whole texture with a centred pivot.
            Rect textureRect = new Rect (0, 0, texture.width, texture.height);
            return Sprite.Create(texture, textureRect, DefaultSpritePivot);
        }
    }
}
