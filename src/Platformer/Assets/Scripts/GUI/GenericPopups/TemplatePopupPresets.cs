/*
 * Builds ready-made TemplatePopupConfig objects for specific popups, wiring named buttons to
 * caller callbacks and usually also marking them to close the popup. Text presets pull user data
 * from SaveManager and format it with shared string templates. The retry preset uses the config's
 * onApply hook to either hide a timeout overlay or start a countdown coroutine on the preloader,
 * which rewrites a mm:ss label each frame until time runs out and then hides the overlay.
 */
using System;
using System.Collections;
using TemplatePopup;
using UnityEngine;

public static class TemplateConfigPresets
{
    /// <summary>
    /// Alpha is ignored and each channel is truncated, not rounded: Color(1, 0.5, 0) gives 255,
    /// 127, 0 and so "#ff7f00".
    /// </summary>
    private static string ColorToHexStr(Color c) {
        return $"#{(int) (255 * c.r):x2}{(int) (255 * c.g):x2}{(int) (255 * c.b):x2}";
    }

    public static TemplatePopupConfig LoginControls(Action playButtonAction, Action loginButtonAction, Color playerNameColor)
    {
        string regularUserName = SaveManager.RegularUserName;

        TemplatePopupConfig tpc = new TemplatePopupConfig();
        // With no stored name the title keeps whatever text the prefab already has.
        if (!string.IsNullOrEmpty(regularUserName)) {
            // Wraps the name in rich-text colour markup so only the name, not the surrounding
            // sentence, is tinted.
            string color = $"<color={ColorToHexStr(playerNameColor)}>{regularUserName}</color>";
            string str = string.Format(PirateKingStrings.Formats.ContinueAsFormat, color);
            tpc.SetText("PlayContainerTitle", str);
        }
        tpc.SetOnClick("PlayButton", playButtonAction);
        tpc.SetOnClick("LoginButton", loginButtonAction);
        tpc.SetClickToClose("LoginButton");
        tpc.SetClickToClose("PlayButton");
        return tpc;
    }

    public static TemplatePopupConfig GetUpdateClient()
    {
        // Unlike UpdateClient below, OK is not marked click-to-close, so this popup stays open
        // after opening the store.
        TemplatePopupConfig tpc = new TemplatePopupConfig();
        tpc.SetOnClick("OkButton", ExternalLinkManager.OpenAppInStore);
        return tpc;
    }

    public static TemplatePopupConfig GameSaveConflict(Action okButtonAction, Action cancelButtonAction)
    {
        TemplatePopupConfig tpc = new TemplatePopupConfig();
        tpc.SetText("Line1Text", string.Format(PirateKingStrings.SimpleTextPopup.GameConflictNameTemplate, SaveManager.HighestLoginUserName));
        // N0 uses the current culture's digit grouping with no decimals, so 12345 shows as
        // "12,345" under an English culture.
        tpc.SetText("Line2Text", string.Format(PirateKingStrings.SimpleTextPopup.GameConflictStarsTemplate, SaveManager.HighestLoginRank.ToString("N0")));
        tpc.SetOnClick("OkButton", okButtonAction);
        tpc.SetOnClick("CancelButton", cancelButtonAction);
        tpc.SetClickToClose("OkButton");
        tpc.SetClickToClose("CancelButton");
        return tpc;
    }

    public static TemplatePopupConfig UpdateClient(GameMidLoad gameMidLoad)
    {
        TemplatePopupConfig tpc = new TemplatePopupConfig();
        tpc.SetOnClick("OkButton", gameMidLoad.UpdateClientClicked);
        tpc.SetClickToClose("OkButton");
        return tpc;
    }

    public static TemplatePopupConfig GameCenterError(GameMidLoad gameMidLoad)
    {
        TemplatePopupConfig tpc = new TemplatePopupConfig();
        tpc.SetOnClick("ReadMoreButton", gameMidLoad.ReadMorePressed);
        tpc.SetOnClick("CancelButton", gameMidLoad.CanceledGameCenter);
        tpc.SetClickToClose("ReadMoreButton");
        tpc.SetClickToClose("CancelButton");
        return tpc;
    }

    public static TemplatePopupConfig FBConnectError(Action connectButtonAction, Action cancelButtonAction, bool hasCancelButton)
    {
        TemplatePopupConfig tpc = new TemplatePopupConfig();
        tpc.SetOnClick("ConnectButton", connectButtonAction);
        tpc.SetClickToClose("ConnectButton");
        // Without a cancel button, cancelButtonAction is ignored entirely.
        if (hasCancelButton) {
            tpc.SetOnClick("CancelButton", cancelButtonAction);
            tpc.SetClickToClose("CancelButton");
        }
        return tpc;
    }

    public static TemplatePopupConfig RetryConnection(Preloader preloader, int secondsTimeout = 0)
    {
        // Deferred to onApply because it needs the instantiated popup; it runs after the button
        // settings are applied.
        Action<TemplatePopupTemplate> onApply = (popup) => {
            // Only exactly zero hides the overlay here; a negative value starts the countdown,
            // whose loop never runs, so the overlay is hidden right away.
            if (secondsTimeout == 0)
            {
                // Hide timeout elements
                popup.GetElement("TimeoutOverlay").SetVisible(false);
            }
            else
            {
                // Set up timeout
                preloader.StartCoroutine(TimeoutCountdownCoro(popup, "TimeoutText",
                    "TimeoutOverlay", secondsTimeout));
            }
        };

        // The coroutine is hosted on the preloader rather than on the popup itself.
        TemplatePopupConfig tpc = new TemplatePopupConfig(onApply);
        tpc.SetOnClick("OkButton", preloader.TryReconnectingToServer);
        tpc.SetClickToClose("OkButton");
        return tpc;
    }

    private static IEnumerator TimeoutCountdownCoro(TemplatePopupTemplate popup, string timeoutTextElementName, 
        string timeoutOverlayElementName, int secondsTimeout)
    {
        // Time.time is scaled game time, so the countdown halts while the time scale is zero.
        float startTime = Time.time;
        float remainingTime = secondsTimeout;
        while (remainingTime > 0)
        {
            // Convert time to timespan then format it like mm:ss
            TimeSpan remainingTimespan = TimeSpan.FromSeconds(remainingTime);
            // Only the Minutes and Seconds parts are shown: a remaining 89.4 s gives 1 minute 29
            // seconds, displayed "01:29".
            string formattedTime = $"{remainingTimespan.Minutes:D2}:{remainingTimespan.Seconds:D2}";

            // Set timeout time
            popup.GetElement(timeoutTextElementName).SetText(formattedTime);

            // Set remaining time to the time that has yet to elapse
            // (secondsTimeout - the time that has elapsed) so that we can update timer even when
            // unity lags behind
            remainingTime = secondsTimeout - (Time.time - startTime);
            // The label is written before the time is recomputed, so the first frame shows the
            // full timeout, e.g. "01:30" for 90.
            yield return new WaitForEndOfFrame();
        }

        // Hide timeout elements
        popup.GetElement(timeoutOverlayElementName).SetVisible(false);
    }
}
