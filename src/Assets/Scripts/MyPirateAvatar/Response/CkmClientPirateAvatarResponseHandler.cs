/*
 * Takes several kinds of server response and registers every pirate avatar they mention in the
 * shared avatar inventory from JellyServiceLocator. A bought avatar goes in through
 * AddPlayerAvatar; avatars of other players (cash king, news authors, friends, attack targets,
 * revenge lists, island identities) go in through AddNonPlayerAvatar. Each handler ignores a null
 * response, and avatars that the inventory already holds are not added again.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using System;
using System.Linq;

namespace PirateKings.Game.MyPirateAvatar.Response
{
  public class CkmClientPirateAvatarResponseHandler : ICkmClientPirateAvatarResponseHandler
  {
    #region Constructors

    public CkmClientPirateAvatarResponseHandler() { }

    #endregion

    #region Public members

    public void HandleGenericResponse( BaseServerResponse response )
    {
      if( response == null )
        return;

      if( response.PlayerState != null && response.PlayerState.CashKing != null )
      {
        var simplePlayer = response.PlayerState.CashKing;
        var avatarIconId = simplePlayer.PirateAvatar;
        var avatarVersion = simplePlayer.PirateAvatarVer;
        AddNonPlayerAvatar( avatarIconId, avatarVersion );
      }

      // The cash king has already been added above, so returning here on empty news loses nothing.
      if( response.News == null || response.News.Length == 0 )
        return;

      foreach( var newsItem in response.News )
      {
        var avatarId = newsItem.ByWhom.PirateAvatar;
        var avatarVersion = newsItem.ByWhom.PirateAvatarVer;
        AddNonPlayerAvatar( avatarId, avatarVersion );
      }
    }

    public void HandleBuyPirateAvatarResponse( BuyPirateAvatarResponse response )
    {
      // A purchase response that reports itself as not valid changes nothing.
      if( response == null || !response.IsValid )
        return;

      AddPlayerAvatar( response.PirateAvatar, response.Level, response.Version );
    }

    public void HandleLoginResponse( LoginResponse response )
    {
      if( response == null )
        return;

      // Friends are added before the stored attack check, so they are registered even when that
      // block is null.
      ProceedSimplePlayerArray( JellyServiceLocator.FriendsManager.Friends.ToArray() );

      if( response.StoredAttackOrSteal == null )
        return;

      var target = response.StoredAttackOrSteal.RandomAttackTarget;
      if( target != null )
        AddNonPlayerAvatar( target.PirateAvatar, target.PirateAvatarVer );

      ProceedSimplePlayerArray( response.StoredAttackOrSteal.RevengeList );
    }

    public void HandleStealResponse( StealResponse response )
    {
      if( response == null )
        return;

      ProceedSimplePlayerArray( response.IslandIdentities );
    }

    public void HandleSpinWheelResponse( SpinWheelResponse spinWheelResponse )
    {
      if( spinWheelResponse == null )
        return;

      if( spinWheelResponse.RandomAttackTarget != null )
      {
        var avatarId = spinWheelResponse.RandomAttackTarget.PirateAvatar;
        var avatarVersion = spinWheelResponse.RandomAttackTarget.PirateAvatarVer;
        AddNonPlayerAvatar( avatarId, avatarVersion );
      }

      ProceedSimplePlayerArray( spinWheelResponse.RevengeList );
    }

    #endregion

    #region Internals

    void ProceedSimplePlayerArray( SimplePlayer[] simplePlayers )
    {
      // Null or empty arrays are skipped without touching the inventory.
      if( simplePlayers == null || simplePlayers.Length <= 0 )
        return;

      foreach( var simplePlayer in simplePlayers )
        AddNonPlayerAvatar( simplePlayer.PirateAvatar, simplePlayer.PirateAvatarVer );
    }

    /// <summary>
    /// An avatar already known only as a non-player entry is still passed on, so a purchase can add
    /// it to the player's inventory; only one already present there is skipped. Unlike the
    /// non-player path, the version is passed through without being raised to 1.
    /// </summary>
    void AddPlayerAvatar( string avatarId, string category, int bundleVersion = 1 )
    {
      var avatarsInventory = JellyServiceLocator.PirateAvatarsInventory;
      if( avatarsInventory.IsAvatarExists( avatarId ) )
      {
        var existingAvatar = avatarsInventory[ avatarId ];
        if( existingAvatar.IsPresentInPlayerInventory )
          return;
      }

      JellyServiceLocator.PirateAvatarsInventory.AddPlayerAvatar(avatarId, category, true, bundleVersion);
    }

    void AddNonPlayerAvatar( string avatarId, int bundleVersion = 1 )
    {
      // Versions below 1 become 1: 0 or -3 gives 1, and 4 stays 4.
      var resultBundleVersion = Math.Max( 1, bundleVersion );

      var avatarsInventory = JellyServiceLocator.PirateAvatarsInventory;
      // Any existing entry stops the add, so the first version seen is kept and a later, higher
      // version is not applied.
      if( avatarsInventory.IsAvatarExists( avatarId ) )
        return;

      JellyServiceLocator.PirateAvatarsInventory.AddNonPlayerAvatar(avatarId, resultBundleVersion);
    }

    #endregion
  }
}
