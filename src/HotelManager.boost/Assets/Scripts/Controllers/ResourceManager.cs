/*
 * Loads island and map assets. Islands 1 to 3 come from local resources; higher islands, the map
 * islands and decals are fetched as asset bundles through a DLC manager built with the islands URL
 * builder. PlayerIslandAndMapIslands starts the flow once: it stores the per-island versions,
 * loads the player's island first with priority, then loads the map islands, and later calls only
 * wait for the player island. Per-island progress and loaded status live in two dictionaries that
 * the coroutines write and the public getters read. Map island callbacks are queued in one
 * delegate and fired together when loading ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages;
using MideRel;
using MideRel.DownloadableContent;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using MideRel.Extensions;
using MideRel.Utils;
using UnityEngine;

public class ResourceManager
{
    #region Constants

    /// <summary>
    /// Islands up to this level ship locally. Island 4 is the first downloaded one and maps to
    /// _islandVersions[0].
    /// </summary>
    public const int BUILT_IN_ISLANDS_NUMBER = 3;

    private const string UNKNOWN_ISLAND_NAME = "Unknown Island";

    /// <summary>
    /// D2 pads the level to two digits, so island 4 becomes Island04.unity3d.
    /// </summary>
    private const string ISLAND_FILE_UNFORMATTED = "Island{0:D2}.unity3d";

    /// <summary>
    /// Filled with TotalWorldAmount: three built-in plus five versioned islands gives
    /// MapIslands08.unity3d.
    /// </summary>
    private const string MAP_ISLANDS_FILE_UNFORMATTED = "MapIslands{0:D2}.unity3d";
    
    #endregion

    private readonly IDlcManager _dlcManager;

    private MapIslandsBundlePackage _mapIslandsPackage;
    /// <summary>
    /// Callbacks from every GetMapIslands call made before loading ends; cleared after each firing.
    /// </summary>
    private Action<MapIslandsBundlePackage> _mapIslandsBundlePackageCallback;
    /// <summary>
    /// Set by the first PlayerIslandAndMapIslands call, so the full load starts only once.
    /// </summary>
    private bool _didCallLoad;

    private int _islandMapVersion;
    /// <summary>
    /// Version of each downloadable island, starting at island 4. It stays null until
    /// InternalPlayerIslandAndMapIslands stores it, so LoadAllIslands must not run before that.
    /// </summary>
    private List<int> _islandVersions;

    public ResourceManager()
    {
        IDlcUrlBuilder urlBuilder = new PKIslandsDlcUrlBuilder();       
        _dlcManager = new DlcManager(urlBuilder);
    }

    #region Public Properties

    /// <summary>
    /// Last island handed to LoadAndCacheIsland, set as soon as that coroutine starts.
    /// </summary>
    public int CurrentLoadingIsland { get; private set; }

    public IslandNames IslandNames
    {
        get { return _mapIslandsPackage == null ? null : _mapIslandsPackage.IslandNames; }
    }

    #endregion

    #region Private Readonly Dictionaries

    /// <summary>
    /// Latest download progress per island level, written while requests are pending and set to 1
    /// once the island is cached or downloaded.
    /// </summary>
    private readonly IDictionary<int, float> _islandLoadProgress = new Dictionary<int, float>();

    /// <summary>
    /// True once an island is cached or downloaded; missing keys read as not loaded.
    /// </summary>
    private readonly IDictionary<int, bool> _islandLoadStatus = new Dictionary<int,bool>();

    #endregion

    #region Public Methods

    public IEnumerator LoadAllIslands()
    {
        // Walks islands 4 through 3 + version count one at a time, without priority or
        // auto-population. With five versions that is islands 4 to 8.
        for (var islandIndex = BUILT_IN_ISLANDS_NUMBER + 1; islandIndex <= BUILT_IN_ISLANDS_NUMBER + _islandVersions.Count; islandIndex++)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(LoadAndCacheIsland(islandIndex, false, false));
        }

        // Called once after the loop; the operation it returns is not waited on here.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Built-in levels fire the callback at once. Otherwise it polls the load status each frame and
    /// fires when the island is marked loaded.
    /// </summary>
    private IEnumerator WaitAndCallbackOnPlayerIslandLoad(int playerIslandLevel, Action onPlayerIslandLoaded)
    {
        if (onPlayerIslandLoaded == null)
        {
            yield break;
        }

        if (playerIslandLevel <= BUILT_IN_ISLANDS_NUMBER)
        {
            onPlayerIslandLoaded.Invoke();
            yield break;
        }

        while (!IsIslandLoaded(playerIslandLevel))
        {
            yield return null;
        }

        onPlayerIslandLoaded.Invoke();
    }

    private bool IsIslandLoaded(int island) {
        bool isLoaded = false;
        if (_islandLoadStatus.TryGetValue(island, out isLoaded))
            return isLoaded;
        else
            return false;
    }

    /// <summary>
    /// Island 5 reads _islandVersions[1]. Built-in levels, or levels past the end of the list,
    /// return -1.
    /// </summary>
    private int GetIslandVersion(int island) {
        int islandIndex = island - BUILT_IN_ISLANDS_NUMBER - 1;
        if (island <= BUILT_IN_ISLANDS_NUMBER || islandIndex < 0 || islandIndex >= _islandVersions.Count)
            return -1;
        else
            return _islandVersions[islandIndex];
    }

    private string IslandsBundlesServerAddress
    {
        get { return JellyServiceLocator.GameConfig.IslandBundlesAddress; }
    }

    private string DecalsBundlesServerAddress
    {
        get { return JellyServiceLocator.GameConfig.DecalsBundlesAddress; }
    }

    /// <summary>
    /// Marks the island loaded right away when the bundle for its version is cached. Otherwise it
    /// requests the package, repeats the request after each failure until one succeeds, and copies
    /// request progress into _islandLoadProgress every frame.
    /// </summary>
    private IEnumerator LoadAndCacheIsland(int island, bool isPriority, bool autoPopulate) {
        CurrentLoadingIsland = island;
        BundleDownloadParams downloadParameters = CreateIslandDownloadParams(island);
        int islandVersion = downloadParameters.BundleVersion;

        if (_dlcManager.IsBundleCached(downloadParameters)) {
            _islandLoadProgress[island] = 1f;
            _islandLoadStatus[island] = true;
            Debugger.Log(string.Format("Island #{0:D2} version {1} already cached", island, islandVersion), Debugger.LogLevelType.Log, null);
            yield break;
        }

        bool isWaitingForDownload = true;
        // isWaitingForDownload is cleared only in the success branch of the callback, so an
        // errored attempt loops back to a new request.
        while (isWaitingForDownload) {
            Debugger.Log(string.Format("Island #{0:D2} version {1} - beginning loading from \n{2}.", island, islandVersion, downloadParameters.Url), Debugger.LogLevelType.Log, null);
            bool downloadInProgress = true;
            int requestId = _dlcManager.GetBundlePackage<IslandBundlePackage>(downloadParameters, (package) => {
                if (package.IsDownloadedSuccessfully) {
                    _islandLoadProgress[island] = 1f;
                    _islandLoadStatus[island] = true;
                    isWaitingForDownload = false;
                }
                else {
                    Debugger.Log(string.Format("LoadAndCacheIsland: Received error! - {0}", package.Error), Debugger.LogLevelType.Error, null);
                }
                // Cleared on both success and error, so the polling loop below ends either way.
                downloadInProgress = false;
            }, isPriority, autoPopulate);

            while (downloadInProgress) {
                _islandLoadProgress[island] = _dlcManager.GetProgressByRequestId(requestId);
                yield return null;
            }
            // One extra frame passes before the next attempt or before leaving the loop.
            yield return null;
        }

        // Only auto-populated loads wait for unused assets to be released before finishing.
        if (autoPopulate)
        {
            yield return Resources.UnloadUnusedAssets();
        }

        Debugger.Log(string.Format("Island #{0:D2} version {1} loaded and cached", island, downloadParameters.BundleVersion), Debugger.LogLevelType.Log, null);
    }

    public void PlayerIslandAndMapIslands(List<int> islandVersions, int playerIslandLevel, int mapIslandsVersion, Action onPlayerIslandLoaded)
    {
        var coroutineService = JellyServiceLocator.CoroutineService;

        // Stored before the once-only check, so every call updates the version used for the map
        // islands file.
        _islandMapVersion = mapIslandsVersion;

        // Repeat calls skip loading and only wait for the player island; their islandVersions
        // argument is not stored.
        if (_didCallLoad)
        {
            coroutineService.StartCoroutine(WaitAndCallbackOnPlayerIslandLoad(playerIslandLevel, onPlayerIslandLoaded));
            return;
        }

        _didCallLoad = true;
        coroutineService.StartCoroutine(InternalPlayerIslandAndMapIslands(islandVersions, playerIslandLevel, mapIslandsVersion, onPlayerIslandLoaded));
    }

    private IEnumerator InternalPlayerIslandAndMapIslands(List<int> islandVersions, int playerIslandLevel, int mapIslandsVersion, Action onPlayerIslandLoaded)
    {
        // Set first, because the island version lookup and the map file name both read it.
        _islandVersions = islandVersions;

        var coroutineService = JellyServiceLocator.CoroutineService;

        // Built-in islands need no download, so the callback fires immediately for them.
        if (playerIslandLevel > BUILT_IN_ISLANDS_NUMBER)
        {
            yield return coroutineService.StartCoroutine(LoadAndCacheIsland(playerIslandLevel, true, true));
        }
		
		// Fires before the map islands load begins, so the caller can proceed with its island
		// while the map downloads.
		onPlayerIslandLoaded.SafeInvoke();

        yield return coroutineService.StartCoroutine(LoadAndCacheMapIslands(mapIslandsVersion));
    }

    public float GetIslandLoadProgress(int islandLevel)
    {
        // Built-in islands always report complete; downloaded islands with no entry yet report 0.
        if (islandLevel <= BUILT_IN_ISLANDS_NUMBER)
        {
            return 1;
        }

        float progress;
        return _islandLoadProgress.TryGetValue(islandLevel, out progress) ? progress : 0;
    }

    public IEnumerator GetIslandData<T>(int islandLevel, Action<T> callback) 
        where T : AbstractIslandBundlePackage
    {
        ArgumentValidator.AssertNotNull(callback, "callback");

        // Levels 1 to 3 build the package from local resources. Higher levels download with
        // priority and auto-population, updating progress as they go.
        if (islandLevel <= BUILT_IN_ISLANDS_NUMBER)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(LoadLocalIslandBundle<T>(islandLevel, callback));
        }
        else
        {
            var downloadParams = CreateIslandDownloadParams(islandLevel);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(LoadIslandRemoteBundle<T>(islandLevel, downloadParams, callback));
        }
    }

    private BundleDownloadParams CreateIslandDownloadParams(int islandLevel)
    {
        var fileName = string.Format(ISLAND_FILE_UNFORMATTED, islandLevel);
        var version = GetIslandVersion(islandLevel);

        var downloadParams = new BundleDownloadParams(IslandsBundlesServerAddress, fileName, version);

        return downloadParams;
    }

    private IEnumerator LoadLocalIslandBundle<T>(int islandLevel, Action<T> callback) where T : AbstractIslandBundlePackage
    {
        // T needs a public parameterless constructor for this call to succeed.
        var bundlePackage = Activator.CreateInstance<T>();

        yield return JellyServiceLocator.CoroutineService.StartCoroutine(bundlePackage.PopulatePackageFromLocalResources(islandLevel));

        callback(bundlePackage);
    }

    private IEnumerator LoadRemoteBundle<T>(BundleDownloadParams downloadParams, Action<T> callback)
        where T : AbstractBundlePackage
    {
        var isDone = false;

        // Requests with priority and auto-population. The callback receives the package whether or
        // not the download succeeded, so callers check IsDownloadedSuccessfully.
        _dlcManager.GetBundlePackage<T>(downloadParams, package =>
        {
            callback(package);
            isDone = true;
        }, true, true);

        // Polls once per frame until the manager's callback has run.
        while (!isDone)
            yield return null;
    }

    private IEnumerator LoadIslandRemoteBundle<T>(int islandLevel, BundleDownloadParams downloadParams, Action<T> callback)
        where T : AbstractBundlePackage
    {
        var isDone = false;

        var requestId = _dlcManager.GetBundlePackage<T>(downloadParams, package => {
            callback(package);
            isDone = true;
        }, true, true);

        while (!isDone) {
            _islandLoadProgress[islandLevel] = _dlcManager.GetProgressByRequestId(requestId);
            yield return null;
        }
        // One more read after completion, so the stored progress reflects the final state of the
        // request.
        _islandLoadProgress[islandLevel] = _dlcManager.GetProgressByRequestId(requestId);
    }

    public IEnumerator GetMapIslands(Action<MapIslandsBundlePackage> callback)
    {
        // Queued before any check, so the callback fires with either the cached package or the
        // result of the new download.
        _mapIslandsBundlePackageCallback += callback;

        var isMapIslandAlreadyCached = _mapIslandsPackage != null;

        if (isMapIslandAlreadyCached)
        {
            InvokeMapIslandsPackageCallback();
            yield break;
        }

        var downloadParams = CreateMapIslandsDownloadParams();

        var coroutineService = JellyServiceLocator.CoroutineService;

        // Reset so that a failed download leaves the queued callbacks receiving null.
        _mapIslandsPackage = null;

        yield return coroutineService.StartCoroutine(LoadRemoteBundle<MapIslandsBundlePackage>(downloadParams, package =>
        {
            if (package.IsDownloadedSuccessfully)
            {
                _mapIslandsPackage = package;
            }
        }));

        // Fires every callback queued so far, including ones added by other calls while this
        // download ran, then clears the queue.
        InvokeMapIslandsPackageCallback();
    }

    /// <summary>
    /// Checks the cache with the same file name and version a download would use.
    /// </summary>
    private bool IsMapIslandsCached()
    {
        var downloadParams = CreateMapIslandsDownloadParams();
        var isCached = _dlcManager.IsBundleCached(downloadParams);

        return isCached;
    }

    private BundleDownloadParams CreateMapIslandsDownloadParams()
    {
        var totalWorldAmount = TotalWorldAmount();
        var fileName = string.Format(MAP_ISLANDS_FILE_UNFORMATTED, totalWorldAmount);
        var downloadParams = new BundleDownloadParams(IslandsBundlesServerAddress, fileName, _islandMapVersion);

        return downloadParams;
    }

    private void InvokeMapIslandsPackageCallback()
    {
        // Clearing afterwards keeps each callback from firing twice.
        _mapIslandsBundlePackageCallback.SafeInvoke(_mapIslandsPackage);
        _mapIslandsBundlePackageCallback = null;
    }

    private int TotalWorldAmount()
    {
        // Null or empty versions log an error and fall back to the built-in count, giving
        // MapIslands03.unity3d.
        if (_islandVersions.IsNullOrEmpty())
        {
            Debugger.Log("Tried to get TotalWorldAmount with island versions being null or empty!", Debugger.LogLevelType.Error);
            return BUILT_IN_ISLANDS_NUMBER;
        }

        return BUILT_IN_ISLANDS_NUMBER + _islandVersions.Count;
    }

    private IEnumerator LoadAndCacheMapIslands(int mapIslandsVersion)
    {
        // Waits frame by frame until Unity reports its bundle cache ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        // The enumerator is yielded directly, so Unity runs it as a nested coroutine. The callback
        // only logs; on success GetMapIslands keeps the package in _mapIslandsPackage.
        yield return GetMapIslands(package =>
        {
            Debugger.Log(string.Format("Map islands version {0} loaded & cached.", mapIslandsVersion));
        });
    }

    public IEnumerator GetDecals(string assetBundleName, int assetBundleVersion, Action<DecalsBundlePackage> callback)
    {
        Debugger.Log("Getting decals");

        // No bundle name means no decals: the callback gets null without any download.
        if (string.IsNullOrEmpty(assetBundleName))
        {
            callback.SafeInvoke(null);
            yield break;
        }

        var coroutineService = JellyServiceLocator.CoroutineService;
        var bundleParams = new BundleDownloadParams(DecalsBundlesServerAddress, assetBundleName, assetBundleVersion);

        yield return coroutineService.StartCoroutine(LoadRemoteBundle<DecalsBundlePackage>(bundleParams, package =>
        {
            // Failed downloads also reach the callback, as null.
            if (package.IsDownloadedSuccessfully)
            {
                callback.SafeInvoke(package);
            }
            else
            {
                callback.SafeInvoke(null);
            }
        }));
    }

    public string GetIslandName(int islandLevel)
    {
        var text = UNKNOWN_ISLAND_NAME;
        // islandLevel is 1-based. Level 2 needs at least two names and returns 2- followed by
        // Names[1]. With too few names, or before the map islands package has loaded, the result
        // is Unknown Island.
        var hasIslandNames = IslandNames != null && IslandNames.Names.Length > (islandLevel - 1);
        if (hasIslandNames)
        {
            text = islandLevel + "-" + IslandNames.Names[islandLevel - 1];
        }

        return text;
    }
    #endregion

    #region Particles
    private const string ITEM_SMOKE_PS_UNFORMATTED = "Particles/Item Smoke PS";
    private const string ATTACK_SMOKE_PS_UNFORMATTED = "Particles/Attack Smoke PS";
    private const string STEAL_SMOKE_PS_UNFORMATTED = "Particles/Steal Smoke PS";
    /// <summary>
    /// Loads a particle system resource from our own special loading function
    /// </summary>
    public static ParticleSystem LoadParticleSystem(Island.IslandType islandType)
    {
        ParticleSystem ps;
        // View and Attack islands share the attack smoke; any other type throws.
        switch (islandType)
        {
            case Island.IslandType.MyIsland:
                ps = LoadResource<ParticleSystem>(ITEM_SMOKE_PS_UNFORMATTED);
                break;
            case Island.IslandType.ViewIsland:
            case Island.IslandType.AttackIsland:
                ps = LoadResource<ParticleSystem>(ATTACK_SMOKE_PS_UNFORMATTED);
                break;
            case Island.IslandType.StealIsland:
                ps = LoadResource<ParticleSystem>(STEAL_SMOKE_PS_UNFORMATTED);
                break;
            default:
                throw new ArgumentOutOfRangeException("psType");
        }

        return ps;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Loads a resource from our own special path system
    /// </summary>
    private static T LoadResource<T>(string toGet, params object[] parameters) where T : UnityEngine.Object
    {
        // The paths have no format placeholders, so they pass through unchanged. The as T cast
        // yields null when nothing of type T is found.
        return Resources.Load(string.Format(toGet, parameters), typeof(T)) as T;
    }

    #endregion
}
