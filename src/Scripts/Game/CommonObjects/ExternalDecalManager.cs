/*
 * Loads an optional decal asset bundle that the login dynamic parameters name, and parents each
 * decal prefab in it under a fixed scene object. LoadDecals is a coroutine: it reads the bundle
 * name and version, then asks the resource manager to fetch the package. Its package callback runs
 * InstantiateAllDecals, which places each decal through InstantiateDecal, and then invokes the end
 * callback. When there is no login response or no bundle name, the end callback fires at once and
 * nothing is fetched.
 */
using System;
using System.Collections;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages;
using PirateKings.Framework.Services;
using UnityEngine;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;

public static class ExternalDecalManager
{
    public static IEnumerator LoadDecals(Action endCallback)
    {
        var loginResponse = LoginResponseContainer.LoginResponse;
        if (loginResponse == null)
        {
            endCallback.SafeInvoke();
            yield break;
        }

        var decalAssetName = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_NAME);
        if (string.IsNullOrEmpty(decalAssetName))
        {
            endCallback.SafeInvoke();
            yield break;
        }

        // The version defaults to "1" when the parameter is absent, and a value that does not
        // parse as an integer also falls back to 1.
        var rawDecalVersion = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_VERSION, "1");
        int decalVersion;
        if (!int.TryParse(rawDecalVersion, out decalVersion))
        {
            decalVersion = 1;
        }

        ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
        ResourceManager resourceManager = JellyServiceLocator.ResourceManager;
        // Yielding the inner coroutine keeps this one running until the fetch finishes. Decals are
        // placed before endCallback, so listeners already find them in the scene.
        yield return coroutineService.StartCoroutine(resourceManager.GetDecals(decalAssetName, decalVersion, package =>
                                        {
                                            InstantiateAllDecals(package);
                                            endCallback.SafeInvoke();
                                        }));
    }

    private static void InstantiateAllDecals(DecalsBundlePackage decals)
    {
        if (decals == null)
            return;

        // Each decal slot has one fixed anchor: the player island, the main camera, the button's
        // parent, the wheel mesh's parent or the daily spin's parent.
        InstantiateDecal(decals.IslandDecal, IslandManager.Instance.PlayerIsland.transform);
        InstantiateDecal(decals.CameraDecal, CameraManager.Instance.MainCamera.transform);
        InstantiateDecal(decals.ButtonDecal, JellyServiceLocator.PirateKingsButton.ButtonTransform.parent);
        InstantiateDecal(decals.WheelDecal, Wheel.Instance.WheelMesh.transform.parent);
        InstantiateDecal(decals.DailyDecal, DailySpin.Instance.transform.parent);
    }

    private static void InstantiateDecal(GameObject decalPrefab, Transform container)
    {
        // A missing prefab or anchor skips only that decal, so the other slots are still placed.
        if(container == null || decalPrefab == null)
            return;

        var go = UnityEngine.Object.Instantiate(decalPrefab);
        // Setting parent this way keeps the world position, so local rotation and position are
        // reset afterwards to put the decal at the container's origin.
        go.transform.parent = container.transform;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;
    }
}
