/*
 * Prelogin Facebook debug panel whose toggle handler keeps the debug-active state in a private
 * flag.
 */
using Facebook.Unity;
using MideRel;
using MideRel.Facebook;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;
namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	public class FacebookDebugPanel : BasicOpenPanel
	{		
		private bool _isDebugActive;
		public void OnDebugActivateToggle( bool isDebugActive )
		{
			_isDebugActive = isDebugActive;
		}
		public void OnPermissionFailToggle( bool isOn )
		{
		}
	}
}
