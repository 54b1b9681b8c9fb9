using System.Collections;
using MideRel;
using PirateKings.Framework.DataTypes;

public class CreditsPopup
{
	public IEnumerator Show()
	{
		JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.Credits);
		yield break;
	}
}
