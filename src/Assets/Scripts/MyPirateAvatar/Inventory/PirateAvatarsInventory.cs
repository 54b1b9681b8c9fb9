/*
 * Keeps the player's pirate avatars in two linked stores: a map by id and, for each category, a
 * map by id inside that category. InitializeInventory must run first, since it creates the asset
 * bundle managers and both maps. LoadInventory then fills the maps from the server's avatar array
 * and fetches icons for preloadable avatars one at a time before it reports success. Selecting the
 * current avatar can update the server first, update locally and then notify the server, or update
 * locally only. Later additions and updates keep the category buckets in step with the main map.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.BundleManager;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Response;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PirateKings.Game.MyPirateAvatar.Inventory
{
  public class
    PirateAvatarsInventory : IPirateAvatarsInventory
  {
    #region Properties

    public PirateAvatar CurrentPlayerAvatar { get; private set; }

    /// <summary>
    /// Returns null when the id is not in the inventory, because GetAvatarById uses TryGetValue.
    /// </summary>
    public PirateAvatar this[ string avatarId ]
    {
      get { return GetAvatarById( avatarId ); }
    }

    PirateAvatar IPirateAvatarsInventory.this[ int index ]
    {
      get { return PirateAvatars.GetElementAt( index ); }
    }

    /// <summary>
    /// Hands back the live inner dictionary for the category, so changes made through it change the
    /// inventory.
    /// </summary>
    public IDictionary<string, PirateAvatar> this[ PirateAvatarCategoryType category ]
    {
      get { return GetAvatarsByCategory( category ); }
    }

    /// <summary>
    /// Counted on each read by walking every avatar, so the cost grows with inventory size.
    /// </summary>
    public int OwnedAvatarCount
    {
      get
      {
        var ownedAvatarCount = 0;

        foreach( var avatar in this )
        {
          if( avatar.BelongsToUser )
            ownedAvatarCount++;
        }

        return ownedAvatarCount;
      }
    }

    /// <summary>
    /// Counts avatars flagged as present in the player's inventory; like OwnedAvatarCount, it is
    /// recomputed on every read.
    /// </summary>
    public int PresentedInInventoryCount
    {
      get
      {
        var presentatedIconsCounter = 0;

        foreach( var avatar in this )
        {
          if( avatar.IsPresentInPlayerInventory )
            presentatedIconsCounter++;
        }

        return presentatedIconsCounter;
      }
    }

    public string DefaultPirateAvatarId
    {
      get { return DEFAULT_PIRATE_AVATAR_ID; }
    }

    public PirateAvatar DefaultPirateAvatar
    {
      // Looked up by id like any other avatar, so this is null until an avatar with the default id
      // has been added.
      get { return this[ DefaultPirateAvatarId ]; }
    }

    public bool IsInventoryLoaded { get; private set; }

    #endregion

    #region Private members

    /// <summary>
    /// A live view of the main map's values, so the index-based members see current contents.
    /// </summary>
    ICollection<PirateAvatar> PirateAvatars { get { return _pirateAvatarsDatabase.Values; } }

    /// <summary>
    /// Keys are lowercase category names; ConvertStringCategoryToEnum lowercases its input to match
    /// them.
    /// </summary>
    IDictionary<string, PirateAvatarCategoryType> AvatarStringCategoryToEnum { get; set; }

    const PirateAvatarCategoryType AVATAR_DEFAULT_CATEGORY = PirateAvatarCategoryType.Unknown;
    const string DEFAULT_PIRATE_AVATAR_ID = "1_common_pirate_avatar";

    IPirateAvatarRemoteAssetBundleManager _remoteAssetBundleManager;
    IPirateAvatarLocalAssetBundleManager _localAssetBundleManager;

    /// <summary>
    /// Main store, keyed by avatar id; each avatar in it is also meant to sit in exactly one bucket
    /// of the category map.
    /// </summary>
    IDictionary<string, PirateAvatar> _pirateAvatarsDatabase;
    IDictionary<PirateAvatarCategoryType, IDictionary<string, PirateAvatar>> _pirateAvatarsByCategoryDatabase;

    Action<PirateAvatarsInventoryCallResultType> _avatarsLoadedCallback;

    /// <summary>
    /// Subscribed to the gameplay event bus but has an empty body.
    /// </summary>
    void OnSelectedPirateAvatarIconChanged( string avatarId ) { }

    /// <summary>
    /// Works through the queue one avatar at a time: the next icon request starts only from the
    /// previous request's callback. When the queue is empty it marks the inventory loaded and
    /// reports Ok. The icon call's result is not checked. The caller must not pass an empty queue,
    /// because Dequeue runs first.
    /// </summary>
    void LoadPreloadableAvatarsAndContinue( Queue<PirateAvatar> localyStoredAvatarsQueue )
    {
      var nowUsedAvatar = localyStoredAvatarsQueue.Dequeue();
      nowUsedAvatar.GetIconsVisualDataAsync( ( iconsCallResult, icons ) =>
      {
        if( localyStoredAvatarsQueue.Count > 0 )
          LoadPreloadableAvatarsAndContinue( localyStoredAvatarsQueue );
        else
        {
          IsInventoryLoaded = true;
          _avatarsLoadedCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.Ok );
        }
      } );
    }

    /// <summary>
    /// Keeps the dictionary's enumeration order, which sets the order of the icon requests.
    /// </summary>
    Queue<PirateAvatar> GetPreloadableAvatars( IEnumerable<PirateAvatar> avatarsList )
    {
      var localyStoredAvatarsQueue = new Queue<PirateAvatar>();
      foreach( var avatar in avatarsList )
      {
        if( avatar.IsPreloadable )
          localyStoredAvatarsQueue.Enqueue( avatar );
      }

      return localyStoredAvatarsQueue;
    }

    /// <summary>
    /// A missing id reports CantFindAvatarInInventory. Choosing the avatar that is already current
    /// reports Ok with no analytics and no change event. Only a real change is logged and
    /// broadcast.
    /// </summary>
    void SetCurrentPirateAvatarLocaly( string avatarId, Action<PirateAvatarsInventoryCallResultType> callResultCallback = null )
    {
      var newCurrentPlayerPirateAvatar = GetAvatarById( avatarId );
      if( newCurrentPlayerPirateAvatar == null )
      {
        callResultCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.CantFindAvatarInInventory );
        return;
      }

      if( CurrentPlayerAvatar != null )
      {
        if( newCurrentPlayerPirateAvatar.Id == CurrentPlayerAvatar.Id )
        {
          callResultCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.Ok );
          return;
        }
      }

      LogAvatarChange( newCurrentPlayerPirateAvatar.Id );
      ChangeCurrentPlayerAvatar( newCurrentPlayerPirateAvatar, PirateAvatarsInventoryCallResultType.Ok, callResultCallback );
    }

    void LogAvatarChange( string newPlayerAvatar )
    {
      // No old avatar exists to report, for example on the first selection after LoadInventory
      // clears the current avatar.
      if( CurrentPlayerAvatar == null )
        return;

      var oldPlayerAvatar = CurrentPlayerAvatar.Id;

      AnalyticsManager.LogAvatarChange( oldPlayerAvatar, newPlayerAvatar );
    }

    void SetCurrentPirateAvatarOnServer( string avatarId, Action<PirateAvatarsInventoryCallResultType> callResultCallback )
    {
      var ckmClient = JellyServiceLocator.CkmClient;
      ckmClient.SetCurrentPlayerPirateAvatar( avatarId, ( response ) =>
      {
        // Ok needs a valid response that names an avatar, and that avatar must equal the requested
        // id in a case-sensitive comparison; any other outcome reports
        // ErrorUpdatingPlayerAvatarOnServer.
        var isRequestValid = ( response != null && response.IsValid ) && !string.IsNullOrEmpty( response.PirateAvatar );
        if( !isRequestValid )
        {
          callResultCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.ErrorUpdatingPlayerAvatarOnServer );
          return;
        }

        var isSameAvatar = avatarId.Equals( response.PirateAvatar );
        if( !isSameAvatar )
        {
          callResultCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.ErrorUpdatingPlayerAvatarOnServer );
          return;
        }

        callResultCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.Ok );
      } );
    }

    void SubscribeToGameplayEvents()
    {
      // Removing the handler before adding it keeps repeated InitializeInventory calls from
      // subscribing it more than once.
      JellyServiceLocator.GameplayEventBus.SelectedPirateAvatarIconChanged -= OnSelectedPirateAvatarIconChanged;
      JellyServiceLocator.GameplayEventBus.SelectedPirateAvatarIconChanged += OnSelectedPirateAvatarIconChanged;
    }

    PirateAvatar GetAvatarById( string id )
    {
      PirateAvatar avatar;
      _pirateAvatarsDatabase.TryGetValue( id, out avatar );

      return avatar;
    }

    /// <summary>
    /// The indexer throws if the category has no bucket. Every category produced by
    /// ConvertStringCategoryToEnum has one, because buckets are made from that same mapping.
    /// </summary>
    IDictionary<string, PirateAvatar> GetAvatarsByCategory( PirateAvatarCategoryType category )
    {
      return _pirateAvatarsByCategoryDatabase[ category ];
    }

    void PopulatePirateAvatarsByCategoryDatabase()
    {
      // Creates one empty bucket per mapped category so that later bucket lookups succeed.
      foreach( var categoryEntry in AvatarStringCategoryToEnum )
        _pirateAvatarsByCategoryDatabase.Add( categoryEntry.Value, new Dictionary<string, PirateAvatar>() );
    }

    void PutPirateAvatarToByCategoryDatabase( PirateAvatar avatar )
    {
      // Adding the same id twice to a bucket does nothing.
      var avatarsFromProperCategory = _pirateAvatarsByCategoryDatabase[ avatar.Category ];
      if( avatarsFromProperCategory.ContainsKey( avatar.Id ) )
        return;

      avatarsFromProperCategory.Add( avatar.Id, avatar );
    }

    /// <summary>
    /// Server entries whose id is already stored update the existing avatar. New ids create an
    /// avatar marked present in the inventory. The local bundle manager is used only when the
    /// avatar is preloadable and the local copy is at least the server's version; every other case
    /// uses the remote manager.
    /// </summary>
    void PopulatePirateAvatarDatabase( UserPirateAvatar[] avatarsServerResponse )
    {
      foreach( var avatar in avatarsServerResponse )
      {
        var avatarCategoryType = ConvertStringCategoryToEnum( avatar.Level );
        if( _pirateAvatarsDatabase.ContainsKey( avatar.Id ) )
          UpdateExistingAvatar( avatar );
        else
        {
          bool isPreloadable = ShouldBePreloaded( avatar.Id );
          var shouldBeTakenFromLocalStorage = isPreloadable && ShouldBeTakenFromLocalStorage( avatar.Id, avatar.Version );

          IPirateAvatarAssetBundleManager assetBundleManager;
          if( shouldBeTakenFromLocalStorage )
            assetBundleManager = _localAssetBundleManager;
          else
            assetBundleManager = _remoteAssetBundleManager;

          var newPirateAvatar = new PirateAvatar( assetBundleManager, isPreloadable, avatar.Id, avatarCategoryType, avatar.IsOwned, avatar.Version, avatar.Pos,
                                                  true );
          _pirateAvatarsDatabase.Add( avatar.Id, newPirateAvatar );
          PutPirateAvatarToByCategoryDatabase( newPirateAvatar );
        }
      }
    }

    void UpdateExistingAvatar( string avatarId, PirateAvatarCategoryType category, bool isOwned, int position )
    {
      var avatar = GetAvatarById( avatarId );
      // The avatar leaves its old bucket before its category changes; skipping this would leave it
      // listed under both the old and the new category.
      _pirateAvatarsByCategoryDatabase[ avatar.Category ].Remove( avatar.Id );
      avatar.UpdateCategory( category );
      avatar.UpdateBelongsToUser( isOwned );
      avatar.UpdatePositionWithinCategory( position );
      avatar.MakePresentedInInventory();

      PutPirateAvatarToByCategoryDatabase( avatar );
    }

    /// <summary>
    /// Same as the overload above, but it takes the category, version, ownership and position from
    /// the server entry.
    /// </summary>
    void UpdateExistingAvatar( UserPirateAvatar respondedAvatar )
    {
      var avatar = GetAvatarById( respondedAvatar.Id );
      var avatarCategory = ConvertStringCategoryToEnum( respondedAvatar.Level );
      _pirateAvatarsByCategoryDatabase[ avatar.Category ].Remove( avatar.Id );
      avatar.UpdateCategory( avatarCategory );
      avatar.UpdateBundleVersion( respondedAvatar.Version );
      avatar.UpdateBelongsToUser( respondedAvatar.IsOwned );
      avatar.UpdatePositionWithinCategory( respondedAvatar.Pos );
      avatar.MakePresentedInInventory();

      PutPirateAvatarToByCategoryDatabase( avatar );
    }

    bool ShouldBeTakenFromLocalStorage( string avatarId, int serverVersion )
    {
      var localStoreVersion = _localAssetBundleManager.GetVersionOfPreloadable( avatarId );
      // Example: local version 3 with server version 2 uses local storage, equal versions also use
      // local, and local 1 with server 2 goes remote.
      return localStoreVersion >= serverVersion;
    }

    bool ShouldBePreloaded( string avatarId )
    {
      if( !_localAssetBundleManager.IsPreloadable( avatarId ) )
        return false;

      return true;
    }

    #endregion

    #region Public members

    /// <summary>
    /// The category must not be null, since it is lowercased first. Matching ignores case: "RARE"
    /// maps to Rare, while an unmapped name such as "epic" maps to Unknown.
    /// </summary>
    public PirateAvatarCategoryType ConvertStringCategoryToEnum( string category )
    {
      category = category.ToLower();
      if( !AvatarStringCategoryToEnum.ContainsKey( category ) )
        return PirateAvatarCategoryType.Unknown;

      return AvatarStringCategoryToEnum[ category ];
    }

    #endregion

    #region Constructors

    public PirateAvatarsInventory()
    {
      // Keys come from the enum names in lowercase, so a new category needs an entry here before
      // its bucket exists.
      AvatarStringCategoryToEnum = new Dictionary<string, PirateAvatarCategoryType>()
      {
        { PirateAvatarCategoryType.Unknown.ToString().ToLower(), PirateAvatarCategoryType.Unknown },
        { PirateAvatarCategoryType.Common.ToString().ToLower(), PirateAvatarCategoryType.Common },
        { PirateAvatarCategoryType.Rare.ToString().ToLower(), PirateAvatarCategoryType.Rare },
        { PirateAvatarCategoryType.Special.ToString().ToLower(), PirateAvatarCategoryType.Special },
        { PirateAvatarCategoryType.Legendary.ToString().ToLower(), PirateAvatarCategoryType.Legendary }
      };
    }

    #endregion

    #region IEnumerable

    public IEnumerator<PirateAvatar> GetEnumerator()
    {
      return _pirateAvatarsDatabase.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _pirateAvatarsDatabase.Values.GetEnumerator();
    }

    #endregion

    #region Interface members

    public bool IsAvatarExists( string avatarId )
    {
      // Unlike the indexers, this can be called before InitializeInventory and with a null or
      // empty id, and then returns false.
      return !string.IsNullOrEmpty( avatarId ) &&
            _pirateAvatarsDatabase != null &&
            _pirateAvatarsDatabase.ContainsKey( avatarId );
    }

    public PirateAvatar GetRandomAvatar()
    {
      int availableIconsCounter = PirateAvatars.Count;
      // Unity's integer Range excludes the upper bound, so the index stays within 0 to Count - 1.
      var randomAvatarIndex = UnityEngine.Random.Range( 0, availableIconsCounter );
      var randomAvatar = PirateAvatars.GetElementAt( randomAvatarIndex );

      return randomAvatar;
    }

    /// <summary>
    /// The begin-change event always fires first. With server sync, the avatar-change achievement
    /// hook runs unless the call comes from name entry. Waiting mode applies the local change only
    /// when the server answers, and the server's result is not passed on. Non-waiting mode applies
    /// locally first and sends the server request with no callback.
    /// </summary>
    public void SetCurrentPlayerAvatar( string avatarId, bool isServerSyncRequired = true, bool waitForServerResponse = true, bool isFromEnterName = false, Action<PirateAvatarsInventoryCallResultType> callResultCallback = null )
    {
      JellyServiceLocator.GameplayEventBus.ReportCurrentPlayerAvatarBeginChange();

      if( isServerSyncRequired )
      {
        if( !isFromEnterName )
          AchievementManager.OnAvatarChange();

        if( waitForServerResponse )
        {
          SetCurrentPirateAvatarOnServer( avatarId, ( callResult ) =>
          {
            SetCurrentPirateAvatarLocaly( avatarId, callResultCallback );
          } );
        } 
        else
        {     
          SetCurrentPirateAvatarLocaly( avatarId, callResultCallback );
          SetCurrentPirateAvatarOnServer( avatarId, null );
        }
         
      }
      else
        SetCurrentPirateAvatarLocaly( avatarId, callResultCallback );
    }

    /// <summary>
    /// The caller's callback runs before the changed event goes out on the bus.
    /// </summary>
    void ChangeCurrentPlayerAvatar( PirateAvatar newPlayerAvatar, PirateAvatarsInventoryCallResultType result, Action<PirateAvatarsInventoryCallResultType> callResultCallback )
    {
      CurrentPlayerAvatar = newPlayerAvatar;
      callResultCallback.SafeInvoke( result );
      JellyServiceLocator.GameplayEventBus.ReportCurrentPlayerAvatarChanged( CurrentPlayerAvatar );
    }

    /// <summary>
    /// Rebuilds the managers and empties both maps, so any avatars loaded earlier are discarded.
    /// </summary>
    public PirateAvatarsInventoryCallResultType InitializeInventory( PirateAvatarRemoteAssetBundleProviderConfig remoteConfig, PirateAvatarLocalAssetBundleProviderConfig localConfig )
    {
      IsInventoryLoaded = false;

      SubscribeToGameplayEvents();

      _remoteAssetBundleManager = new PirateAvatarRemoteAssetBundleManager( remoteConfig );
      _localAssetBundleManager = new PirateAvatarLocalAssetBundleManager( localConfig );

      _pirateAvatarsByCategoryDatabase = new Dictionary<PirateAvatarCategoryType, IDictionary<string, PirateAvatar>>();
      PopulatePirateAvatarsByCategoryDatabase();

      _pirateAvatarsDatabase = new Dictionary<string, PirateAvatar>();

      return PirateAvatarsInventoryCallResultType.Ok;
    }

    public void LoadInventory( UserPirateAvatar[] avatars, Action<PirateAvatarsInventoryCallResultType> callback )
    {
      _avatarsLoadedCallback = callback;
      // Cleared so that the first selection after loading counts as a change and is broadcast.
      CurrentPlayerAvatar = null;

      PopulatePirateAvatarDatabase( avatars );

      var localyStoredAvatarsQueue = GetPreloadableAvatars( _pirateAvatarsDatabase.Values );
      var isQueueEmpty = localyStoredAvatarsQueue.Count == 0;
      // With nothing to preload, success is reported at once instead of waiting on icon requests.
      if( isQueueEmpty )
      {
        _avatarsLoadedCallback.SafeInvoke( PirateAvatarsInventoryCallResultType.Ok );
        IsInventoryLoaded = true;
        return;
      }

      LoadPreloadableAvatarsAndContinue( localyStoredAvatarsQueue );
    }

    /// <summary>
    /// Versions below 1 are raised to 1, for example 0 or -3 become 1. An id that already exists is
    /// left as it is. The new avatar is placed in Unknown at position 0, is not owned and is not
    /// preloadable.
    /// </summary>
    public void AddNonPlayerAvatar( string avatarId, int bundleVersion = 1 )
    {
      bundleVersion = Math.Max( 1, bundleVersion );

      if( _pirateAvatarsDatabase.ContainsKey( avatarId ) )
        return;

      IPirateAvatarAssetBundleManager assetBundleManager = null;
      if( ShouldBeTakenFromLocalStorage( avatarId, bundleVersion ) )
        assetBundleManager = _localAssetBundleManager;
      else
        assetBundleManager = _remoteAssetBundleManager;

      var pirateAvatar = new PirateAvatar( assetBundleManager, false, avatarId, PirateAvatarCategoryType.Unknown, false, bundleVersion, 0, false );
      _pirateAvatarsDatabase.Add( avatarId, pirateAvatar );
      PutPirateAvatarToByCategoryDatabase( pirateAvatar );
    }

    /// <summary>
    /// Returns 0 for an empty category, so the first avatar added to it gets position 1.
    /// </summary>
    public int GetMaxPositionForCategory( PirateAvatarCategoryType category )
    {
      var currentCategory = GetAvatarsByCategory( category );
      var maxAvatarCounter = 0;
      foreach( var avatar in currentCategory.Values )
      {
        if( maxAvatarCounter < avatar.PositionWithinCategory )
          maxAvatarCounter = avatar.PositionWithinCategory;
      }

      return maxAvatarCounter;
    }

    /// <summary>
    /// The new position is one past the category's current highest, for example 5 when the highest
    /// is 4. An existing id is moved into this category at that position instead of being created
    /// again, and both paths report the addition on the event bus.
    /// </summary>
    public void AddPlayerAvatar( string avatarId, string category, bool belongsToUser, int bundleVersion = 1 )
    {
      var avatarCategory = ConvertStringCategoryToEnum( category );
      var maxPosition = GetMaxPositionForCategory( avatarCategory );
      ++maxPosition;

      bundleVersion = Math.Max( 1, bundleVersion );
      if( _pirateAvatarsDatabase.ContainsKey( avatarId ) )
      {
        UpdateExistingAvatar( avatarId, avatarCategory, belongsToUser, maxPosition );
        var existingAvatar = _pirateAvatarsDatabase[ avatarId ];
        JellyServiceLocator.GameplayEventBus.ReportPirateAvatarAddedToCategory( avatarCategory, existingAvatar );
        return;
      }

      IPirateAvatarAssetBundleManager assetBundleManager = null;
      if( ShouldBeTakenFromLocalStorage( avatarId, bundleVersion ) )
        assetBundleManager = _localAssetBundleManager;
      else
        assetBundleManager = _remoteAssetBundleManager;

      var pirateAvatar = new PirateAvatar( assetBundleManager, false, avatarId, avatarCategory, belongsToUser, bundleVersion, maxPosition, true );
      _pirateAvatarsDatabase.Add( avatarId, pirateAvatar );
      PutPirateAvatarToByCategoryDatabase( pirateAvatar );

      JellyServiceLocator.GameplayEventBus.ReportPirateAvatarAddedToCategory( avatarCategory, pirateAvatar );
    }

    /// <summary>
    /// Asks every stored avatar to cancel its pending asset requests; nothing is removed from the
    /// maps.
    /// </summary>
    public void CancelUnfinishedAssetRequests()
    {
      foreach( var avatar in _pirateAvatarsDatabase.Values )
        avatar.CancelAssetRequests();
    }

    #endregion
  }
}
