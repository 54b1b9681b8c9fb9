/*
 * Applies a pirate avatar's face, in-bucket picture or flag onto a given renderer. Each public
 * method swaps an unknown avatar id for the inventory's default id, then asks that avatar for its
 * icon data asynchronously. When the result is Ok, the matching material or texture is applied in
 * the callback. On any other result, a private helper makes the same request for the default
 * avatar. If that also fails, it logs an error and leaves the renderer as it was. The renderer
 * changes only when a callback runs, which may be after the public method returns.
 */
using UnityEngine;
using MideRel;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.DataTypes;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public class PirateAvatarIconAndFlagDisplayHelper : IPirateAvatarIconAndFlagDisplayHelper
    {
        public void SetMyPirateAvatarFaceForAvatarObject(Renderer iconRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            // An id the inventory does not know falls back to the default id before the lookup, so
            // the indexer below is not given an unknown id.
            if(!JellyServiceLocator.PirateAvatarsInventory.IsAvatarExists(pirateAvatarId))
            {
                pirateAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
            }

            PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[pirateAvatarId];
            // If this avatar's icons fail, the fallback request goes to the default avatar. When
            // the id was already the default, the same avatar is asked a second time.
            avatar.GetIconsVisualDataAsync((callResult, icons) => 
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    iconRenderer.material = icons.PirateFaceMaterial;
                }
                else
                {
                    SetDefaultFaceMaterial(iconRenderer);
                }
            });
        }

        /// <summary>
        /// This is the last fallback for faces; a failure here is only logged.
        /// </summary>
        private void SetDefaultFaceMaterial(Renderer iconRenderer)
        {
            JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar.GetIconsVisualDataAsync((callResult, icons) => 
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    iconRenderer.material = icons.PirateFaceMaterial;
                }
                else
                {
                    Debugger.Log("Can't set default face material", Debugger.LogLevelType.Error);
                }
            });
        }

        /// <summary>
        /// Follows the same id fallback and callback flow as the face method, but applies the
        /// in-bucket material.
        /// </summary>
        public void SetMyPirateAvatarInBucketForAvatarObject( Renderer iconRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            if(!JellyServiceLocator.PirateAvatarsInventory.IsAvatarExists(pirateAvatarId))
            {
                pirateAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
            }
            PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[pirateAvatarId];
            avatar.GetIconsVisualDataAsync((callResult, icons) => 
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    // For locally bundled avatars, reading this property may build the texture on
                    // first access.
                    iconRenderer.material = icons.PirateInBucketMaterial;
                }
                else
                {
                    SetDefaultAvatarInBucketMaterial(iconRenderer);
                }
            });
        }

        private void SetDefaultAvatarInBucketMaterial(Renderer iconRenderer)
        {
            JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar.GetIconsVisualDataAsync((callResult, icons) => 
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    iconRenderer.material = icons.PirateInBucketMaterial;
                }
                else
                {
                    Debugger.Log("Can't set default avatar in bucket", Debugger.LogLevelType.Error);
                }
            });
        }

        public void SetMyPirateAvatarFlagForAvatarObject(Renderer flagRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId)
        {
            // The shared flag material is assigned first, so the renderer shows the template until
            // the texture arrives.
            flagRenderer.material = JellyServiceLocator.AvatarMaterials.MyPirateAvatarFlagsMaterial;
            if(!JellyServiceLocator.PirateAvatarsInventory.IsAvatarExists(pirateAvatarId))
            {
                pirateAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
            }

            PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[pirateAvatarId];
            avatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    // Reading Renderer.material gives this renderer its own material instance. The
                    // texture change therefore does not alter the shared template.
                    flagRenderer.material.mainTexture = icons.PirateFlagTexture;   
                }
                else
                {
                    SetDefaultFlagMaterialTexture(flagRenderer);
                }
            });
        }

        /// <summary>
        /// This is the last fallback for flags; on failure the renderer keeps the template material
        /// set earlier.
        /// </summary>
        private void SetDefaultFlagMaterialTexture(Renderer flagRenderer)
        {
            JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    flagRenderer.material.mainTexture = icons.PirateFlagTexture;    
                }
                else
                {
                    Debugger.Log("Can't set default flag", Debugger.LogLevelType.Error);
                }
            });
        }
    }
}
