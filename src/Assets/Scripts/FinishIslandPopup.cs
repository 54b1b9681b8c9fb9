/*
 * Shows the finish-island reward popup and ties it to the shared message popup's close events.
 * Show starts the finish-island effects, subscribes two handlers and fills in the prize text from
 * the login variables. When the message popup starts closing, the effects object is hidden. When
 * it has closed, the spin bar or the cash display is refreshed from the client's latest player
 * image, depending on the reward type.
 */
using MideRel;
using UnityEngine;

public class FinishIslandPopup : MonoBehaviour
{
    public exSpriteFont PrizeText;
    public string UnformattedRewardText = "You received {0} {1}!";

    public void Show()
    {
        gameObject.SetActive(true);
        JellySingletonHolder<FXManager, FXManager>.Instance.ShowFinishIslandFx();
        // Both handlers unsubscribe themselves when they run, so each subscription made here fires
        // once.
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosing += OnPopupClosing;
        
        gameObject.SetActive(true);
        var abVariables = LoginResponseContainer.LoginResponse.Variables;
        // For example, an amount of 1500 with type "Spins" gives "You received 1,500 spins!". The
        // N0 format adds group separators, and the exact separator depends on the current culture.
        PrizeText.text = string.Format(UnformattedRewardText,abVariables.finish_island_reward_amount.ToString("N0"),abVariables.finish_island_reward_type.ToLower());
        PrizeText.Commit();
    }

    private void OnPopupClosing()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosing -= OnPopupClosing;
        JellySingletonHolder<FinishIslandFxObject, FinishIslandFxObject>.Instance.Hide();
    }

    private void OnPopupClosed()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed -= OnPopupClosed;
        var client = JellyServiceLocator.CkmClient;
        var abVariables = LoginResponseContainer.LoginResponse.Variables;
        // The comparison uses the lowercased type, so "Spins" and "SPINS" both match. Any type
        // other than spins or cash refreshes nothing.
        switch (abVariables.finish_island_reward_type.ToLower())
        {
            case "spins":
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(client.LatestPlayerImage.Spins);
                break;
            case "cash":
                JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(client.LatestPlayerImage.Cash);
                break;
        }
    }
}
