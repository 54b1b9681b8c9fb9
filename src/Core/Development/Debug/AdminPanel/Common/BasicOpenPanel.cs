/*
 * Flips the serialized panel between shown and hidden, or forces it hidden; the debug panels
 * derive from it.
 */
using MideRel;
using MideRel.Configuration.Interfaces;
using MideRel.Utils;
using UnityEngine;
using UnityEngine.UI;
namespace PirateKings.Debug.AdminPanel.Common
{
	public class BasicOpenPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject _panel;
		public void OnChangePanelState()
		{
			_panel.SetActive( !_panel.activeSelf );
		}
		public void ClosePanel()
		{
			_panel.SetActive( false );
		}
	}
}
