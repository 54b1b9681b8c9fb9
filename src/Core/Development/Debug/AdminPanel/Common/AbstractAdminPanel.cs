/*
 * Base for debug admin panels: one handler shows or hides the serialized panel and relabels its
 * open button to match.
 */
using MideRel;
using MideRel.Configuration.Interfaces;
using MideRel.Utils;
using UnityEngine;
using UnityEngine.UI;
namespace PirateKings.Debug.AdminPanel.Common
{
	public abstract class AbstractAdminPanel : MonoBehaviour
	{
		private const string BUTTON_TEXT_OPEN = "Debug";
		private const string BUTTON_TEXT_CLOSE = "Close";
		[SerializeField]
		private GameObject _panel;
		[SerializeField]
		private Text _openPanelButtonText;
		public void OnOpenAdminPanel()
		{
			bool active = _panel.activeSelf;
			_panel.SetActive( !active );
			// The label follows the new state: a panel that was active is now hidden, so the
			// button reads Debug again.
			_openPanelButtonText.text = active ? BUTTON_TEXT_OPEN : BUTTON_TEXT_CLOSE;
		}
	}
}
