/*
 * Main-scene debug panel whose public methods are button handlers: clearing preferences and cached
 * asset bundles, sending or deleting the trace log, opening Facebook connect and invite popups,
 * resetting achievements, asking for friends permission, and exercising gifting calls by logging
 * what they return. On enable it fills an input field with the key from the stored login response
 * so it can be seen on screen.
 */
using System.Collections.Generic;
using Facebook.Unity;
using MideRel;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.SdkCallResults;
using MideRel.Utils;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Framework.DataTypes;
using PirateKings.Managers.Gifting;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace PirateKings.Debug.AdminPanel.MainScene
{
	public class MainAdminPanel : AbstractAdminPanel
	{
		[SerializeField]
		private InputField _secretKeyInputField;

		protected void OnEnable()
		{
			// With no stored login response, the field keeps whatever text it already had.
			if ( LoginResponseContainer.LoginResponse != null )
			{
				_secretKeyInputField.text = LoginResponseContainer.LoginResponse.Key;
			}
		}

		public void ClearPlayerPrefs()
		{
			// Removes every saved preference key, not only debug settings.
			PlayerPrefs.DeleteAll();
		}

		public void SendTraceLog()
		{
			ExternalLinkManager.SendTraceLog();
		}

		public void ClearAssetBundles()
		{
			// Clears all asset bundles held in Unity's cache.
			Caching.CleanCache();
		}

		public void DeleteTraceLog()
		{
			// Only the log named Main is deleted.
			JellyServiceLocator.TraceLogManager.DeleteLog( "Main" );
		}

		public void OnBackButton()
		{
			JellyServiceLocator.AndroidInput.OnEscape();
		}

		public void OnFBConnect()
		{
			GUIManager.Instance.ShowFacebookConnectPopup( FacebookConnect.ConnectPopupType.Connect, PopupTrigger.None );
		}

		public void OnFBConnectInvite()
		{
			GUIManager.Instance.ShowFacebookConnectPopup( FacebookConnect.ConnectPopupType.Invite, PopupTrigger.None );
		}

		public void OnFBConnectConnected()
		{
			GUIManager.Instance.ShowFacebookConnectPopup( FacebookConnect.ConnectPopupType.Connected, PopupTrigger.None );
		}

		public void ShowInviteGiftPopup()
		{
			InvitePopup.Instance.ShowGift( true, true );
		}

		public void PrintInputLock()
		{
			JellyServiceLocator.InputManager.PrintInputLock();
		}

		public void ResetAllAchievement()
		{
			GameCenterManager.ResetAchievements();
		}

		public void OnRequestFriendsPermissionClick()
		{
			// Permission can be asked only while logged in to Facebook; otherwise this logs and
			// returns.
			if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
			{
				Debugger.Log("Can't ask for friends permission. User isn't connected to facebook", Debugger.LogLevelType.Log);
				return;
			}
			
			JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, failReason) =>
			{
				if (success)
				{
					// On success the connected flag is saved, then the scene at build index 1 is
					// loaded.
					SaveManager.IsConnectedToFacebook = true;
					Application.LoadLevel(1);
				}
				else
				{
					Debugger.Log("User didn't provide friends permission", Debugger.LogLevelType.Log);
				}
			});
		}

		public void OnValidateSupersonicIntegration()
		{
			IronSource.Agent.validateIntegration();
		}

		public void SendGift()
		{
            UnityEngine.Debug.Log("SendGift");
			// Sends with a fixed first argument and an empty recipient list.
			JellyServiceLocator.GiftManager.SendGift( "1", new List<string>() );
		}

		public void GetUserGifts()
		{
            UnityEngine.Debug.Log("GetUserGifts");
			// Results come back through the callback, and each item is logged by its ToString.
			JellyServiceLocator.GiftManager.GetUserGifts(( list ) =>
			{
				foreach ( var item in list )
				{
					UnityEngine.Debug.Log( item.ToString() );
				}
			} );
		}

		public void GetAllFriends()
		{
            UnityEngine.Debug.Log("GetAllFriends");
			// Returns its list directly, unlike GetUserGifts, and each entry is logged in turn.
			IList<GiftFriend> friendList = JellyServiceLocator.GiftManager.GetAllFriends();
			foreach ( var item in friendList )
			{
				UnityEngine.Debug.Log( item.ToString() );
			}
		}

		public void GetGiftBoxes()
		{
            UnityEngine.Debug.Log("GetGiftBoxes");
			var list = JellyServiceLocator.GiftManager.GetGiftBoxes();
			foreach ( var item in list )
			{
				UnityEngine.Debug.Log( item.ToString() );
			}
		}

		public void SendFourthShieldPopup()
		{
			JellyServiceLocator.StrangePopupManager.ShowPopup( PopupNamesType.SendFourthShield );
		}
	}
}
