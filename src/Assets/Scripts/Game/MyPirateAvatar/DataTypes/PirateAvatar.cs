/*
 * Holds one pirate avatar's catalog state and loads its icon, stand-pose and character-prefab
 * assets through an injected asset bundle manager. Icon requests are queued: each call to
 * GetIconsVisualDataAsync enqueues its callback, then either answers the whole queue from already
 * loaded data or starts a bundle load whose completion answers it. Stand-pose and prefab loads
 * keep only the latest callback in a field, so a request made before the previous one completes
 * replaces that earlier callback. When a stand-pose or prefab download fails, the asset comes from
 * the inventory's default avatar instead, still reported as a download error.
 */
using System;
using System.Collections.Generic;
using MideRel;
using PirateKings.Game.MyPirateAvatar.BundleManager;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Utils;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public class PirateAvatar
    {
        /// <summary>
        /// Used both for the icon cache check and for all three asset loads, always keyed by Id and
        /// the current AssetBundleVersion.
        /// </summary>
        private readonly IPirateAvatarAssetBundleManager _assetBundleManager;

        private int _characterRequestId;
        /// <summary>
        /// Hold the ids returned by the bundle manager for the latest icon, stand-pose and prefab
        /// request; each new load overwrites them.
        /// </summary>
        private int _iconsRequestId;
        private int _standPoseRequestId;
        private int _characterPrefabRequestId;

        private Action<PirateAvatarsInventoryCallResultType> _characterLoadedCallback;
        /// <summary>
        /// Each holds the callback of the latest request of its kind, which the matching
        /// On...Loaded handler invokes when the bundle manager answers.
        /// </summary>
        private Action<PirateAvatarsInventoryCallResultType> _iconsLoadedCallback;
        private Action<PirateAvatarsInventoryCallResultType, Sprite> _standPoseLoadedCallback;
        private Action<PirateAvatarsInventoryCallResultType, UnityEngine.Object> _characterPrefabLoadedCallback;

        /// <summary>
        /// Stays null until an icon bundle downloads successfully and is reset to null on a
        /// non-timeout failure; IsIconsLoaded reads it.
        /// </summary>
        private PirateAvatarIconsVisualData _iconsVisualData;

        /// <summary>
        /// Callers waiting for icon data; InvokeCallbacksQueue answers all of them at once with the
        /// same result.
        /// </summary>
        private readonly Queue<Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData>> _getIconsVusualsQueue;

        private bool _belongsToUser;

        public event Action<bool> BelongsToUserChanged;

        public string Id { get; private set; }

        public PirateAvatarCategoryType Category { get; private set; }

        public bool BelongsToUser 
        { 
            get
            {
                return _belongsToUser;
            }
            // Raises BelongsToUserChanged on every assignment, even when the value does not
            // change.
            set
            {
                _belongsToUser = value;
                BelongsToUserChanged.SafeInvoke( _belongsToUser);
            }
        }

        public int PositionWithinCategory { get; private set; }

        public int AssetBundleVersion { get; private set; }

        public bool IconsDownloadFailed { get; private set; }

        public bool IsIconsLoaded { get { return _iconsVisualData != null; } }

        public bool IsPreloadable { get; private set; }

        public bool IsPresentInPlayerInventory { get; private set; }



        public PirateAvatar(IPirateAvatarAssetBundleManager bundleManager, bool isPreloadable, string id, 
            PirateAvatarCategoryType category, bool belongsToUser, int assetBundleVersion, 
            int positionWithinCategory, bool isPresentInPlayerInventory)
        {
            IsPreloadable = isPreloadable;
            _getIconsVusualsQueue = new Queue<Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData>>();
            _assetBundleManager = bundleManager;
            Id = id;
            Category = category;
            // Assigning through the property raises the event, but no handler can be attached to a
            // new instance yet.
            BelongsToUser = belongsToUser;
            AssetBundleVersion = assetBundleVersion;
            PositionWithinCategory = positionWithinCategory;
            IsPresentInPlayerInventory = isPresentInPlayerInventory;
        }

        public void GetIconsVisualDataAsync( Action<PirateAvatarsInventoryCallResultType, PirateAvatarIconsVisualData> resultCallback, Action switchToLongLoadCallback = null)
        {
            // The long-load callback is optional and fires only when the icon bundle is not
            // cached, before the request is queued.
            if(!_assetBundleManager.IsPirateAvatarIconsAssetsCached(Id, AssetBundleVersion))
            {
                switchToLongLoadCallback.SafeInvoke();
            }
            _getIconsVusualsQueue.Enqueue(resultCallback);
            // While icons are not loaded, every call starts its own bundle load; the first
            // completion empties the queue, so later completions find nothing to answer.
            RetrieveIconsVisualDataWhenReady();
        }

        public void GetStandPoseSprite(Action<PirateAvatarsInventoryCallResultType, Sprite> resultCallback)
        {
            LoadPirateAvatarStandPoseSprite(resultCallback);
        }

        public void GetCharacterPrefabRef(Action<PirateAvatarsInventoryCallResultType, UnityEngine.Object> resultCallback)
        {
            LoadCharacterPrefabRef(resultCallback);
        }

        private void LoadPirateAvatarIconsAssets(Action<PirateAvatarsInventoryCallResultType> callback)
        {
            _iconsLoadedCallback = callback;
            // The bundle manager reports to OnPirateAvatarIconsAssetsLoaded, which then calls the
            // callback stored above.
            _iconsRequestId = _assetBundleManager.LoadPirateAvatarIconsAssets(Id, AssetBundleVersion, OnPirateAvatarIconsAssetsLoaded);            
        }

        private void LoadPirateAvatarStandPoseSprite(Action<PirateAvatarsInventoryCallResultType, Sprite> callback)
        {
            _standPoseLoadedCallback = callback;
            _standPoseRequestId = _assetBundleManager.LoadPirateAvatarStandPose(Id, AssetBundleVersion, OnPirateAvatarStandPoseSpriteLoaded);        
        }

        private void LoadCharacterPrefabRef(Action<PirateAvatarsInventoryCallResultType, UnityEngine.Object> callback)
        {
            _characterPrefabLoadedCallback = callback;
            _characterPrefabRequestId = _assetBundleManager.LoadPirateAvatarCharacterPrefab(Id, AssetBundleVersion, OnPirateAvatarCharacterPrefab);
        }

        public void UpdateBelongsToUser(bool bolongstoUser)
        {
            BelongsToUser = bolongstoUser;
        }

        /// <summary>
        /// Affects later cache checks and loads only; icon data that is already loaded is kept.
        /// </summary>
        public void UpdateBundleVersion(int version)
        {
            AssetBundleVersion = version;
        }

        public void UpdateCategory(PirateAvatarCategoryType category)
        {
            Category = category;
        }

        public void MakePresentedInInventory()
        {
            IsPresentInPlayerInventory = true;
        }

        public void UpdatePositionWithinCategory(int position)
        {
            PositionWithinCategory = position;
        }

        /// <summary>
        /// Only queued icon callers are answered, with Canceled and null data; stand-pose and
        /// prefab callbacks stay set and the bundle manager is not called, so a later icon
        /// completion has no callers left to answer.
        /// </summary>
        public void CancelAssetRequests()
        {
            InvokeCallbacksQueue(_getIconsVusualsQueue, null, PirateAvatarsInventoryCallResultType.Canceled);
        }

        private void RetrieveIconsVisualDataWhenReady()
        {
            if(!IsIconsLoaded)
            {
                LoadPirateAvatarIconsAssets((result) =>
                {
                    // On a failed load _iconsVisualData is null, so every queued caller gets the
                    // error result with null data.
                    InvokeCallbacksQueue(_getIconsVusualsQueue, _iconsVisualData, result);
                });
            }
            else
            {
                InvokeCallbacksQueue(_getIconsVusualsQueue, _iconsVisualData, PirateAvatarsInventoryCallResultType.Ok);
            }
        }
        
        private void InvokeCallbacksQueue<T>(Queue<Action<PirateAvatarsInventoryCallResultType, T>> queue, T data, PirateAvatarsInventoryCallResultType result)
        {
            while (queue.Count > 0)
            {
                var callback = queue.Dequeue();
                // Null callbacks are dequeued and dropped without being invoked.
                if (callback == null)
                {
                    continue;
                }
                callback.SafeInvoke(result, data);
            }
        }

        private void OnPirateAvatarIconsAssetsLoaded(PirateAvatarIconsBundlePackage package)
        {
            if( package.IsDownloadedSuccessfully )
            {
                _iconsVisualData = new PirateAvatarIconsVisualData(Id, package);
                IconsDownloadFailed = false;
                _iconsLoadedCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.Ok);
            }
            else
            {
                // A timeout restarts the same load with the same callback, repeating until it
                // succeeds or fails some other way.
                if (package.IsTimedout)
                {
                    LoadPirateAvatarIconsAssets(_iconsLoadedCallback);
                }
                else
                {
                    // Any other failure clears the data and sets IconsDownloadFailed, so
                    // IsIconsLoaded stays false and the next request tries the download again.
                    Debugger.Log("Can't load icons for " + Id + ". Default icons data set", Debugger.LogLevelType.Log);
                    _iconsVisualData = null;
                    IconsDownloadFailed = true;
                    _iconsLoadedCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle);
                }
            }
        }

        private void OnPirateAvatarStandPoseSpriteLoaded(PirateAvatarStandPosePackage package)
        {
            if( package.IsDownloadedSuccessfully )
            {
                _standPoseLoadedCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.Ok, package.PirateStandPoseSprite );
                // Runs after the sprite has been handed to the callback.
                Resources.UnloadUnusedAssets();
            }
            else
            {
                // Copied into a local so that the fallback lambda answers this request even if a
                // new stand-pose request replaces the field before the default avatar responds.
                var standPoseCallback = _standPoseLoadedCallback;
                var defaultAvatar = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar;
                // If the default avatar's own download fails, it reports null instead of asking
                // itself again, which would start another failing load.
                if (defaultAvatar == this)
                {
                    standPoseCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, (Sprite)null);
                    return;
                }
                // The default avatar's own result is ignored; the caller always gets
                // ErrorDownloadingBundle together with whatever sprite the default avatar
                // produced, which may be null.
                defaultAvatar.GetStandPoseSprite((callResult, sprite) =>
                {
                    standPoseCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, sprite);
                });
            }
        }

        private void OnPirateAvatarCharacterPrefab(PirateAvatarCharacterPrefabPackage package)
        {
            // The material's shader is refreshed before the prefab reaches the caller.
            if(package.IsDownloadedSuccessfully)
            {
                package.PirateCharacterMaterial.RefreshSpineSceletonShader();
                _characterPrefabLoadedCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.Ok, package.PirateCharacterPrefab);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                // Copied into a local for the same reason as in the stand-pose handler: the
                // fallback must answer this request even if the field is replaced first.
                var characterPrefabCallback = _characterPrefabLoadedCallback;
                var defaultAvatar = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatar;
                if (defaultAvatar == this)
                {
                    characterPrefabCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, (UnityEngine.Object)null);
                    return;
                }
                // As with the stand pose, the caller gets ErrorDownloadingBundle plus the default
                // avatar's prefab, or null if that load fails too.
                defaultAvatar.GetCharacterPrefabRef((callResult, prefabRef) =>
                {
                    characterPrefabCallback.SafeInvoke(PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle, prefabRef);
                });
            }
        }
    }
}
