/*
 * Opens external pages and builds support requests. Fixed links open directly. A support request
 * either becomes a mailto draft or a web page with query parameters, depending on the
 * SupportEmailEnabled login parameter. Both support paths first call SendTraceLog, which extracts
 * the "Main" trace log, builds an identifier for it, emails the log and returns that identifier so
 * it can go into the request. Player and device details come from the login response, SaveManager,
 * GameManager and the service locator.
 */
using System;
using UnityEngine;
using MideRel;
using MideRel.Logs;

public static class ExternalLinkManager
{
    /// <summary>
    /// Template for a browser window.open call; the {0} slot takes the URL.
    /// </summary>
    private const string WINDOW_OPEN_UNFORMATTED = "window.open('{0}','_blank')";

    /// <summary>
    /// OpenPage looks for these two prefixes to decide whether a scheme must be added in front of a
    /// link.
    /// </summary>
    private const string HTTP_PREFIX = "http://";
    private const string HTTPS_PREFIX = "https://";
    private const string SUPPORT_PAGE_URL = "https://www.game.example/ckm/new-support/index.html";
    private const string WEBSITE_URL = "http://www.studio.example";
    private const string COMPANY_CKM_PAGE = "https://www.game.example/ckmpage.html";

    public static void OpenFAQPage()
    {
        // The ?? fallback applies only when the lookup returns null; an empty string would be
        // passed to OpenURL as it is.
        string faqLink = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("FAQPageLink") ?? SUPPORT_PAGE_URL;
        Application.OpenURL(faqLink);
    }

    public static void OpenMainSupportPage()
    {
        var loginResponse = LoginResponseContainer.LoginResponse;
        // Only the exact string "1" selects the email path. A missing parameter defaults to "0",
        // which leads to the web page.
        if (loginResponse.GetDynamicParameterByName("SupportEmailEnabled", "0") == "1")
        {
            SendSupportEmail();
            return;
        }
        string tracelogId = SendTraceLog();
        // The base link comes from CustomSupportButtonLink or the default support page. The text
        // appended by GetSupportParamters starts with '?'.
        string supportUrl = loginResponse.GetDynamicParameterByName("CustomSupportButtonLink", ExternalLinkManager.SUPPORT_PAGE_URL) + GetSupportParamters(tracelogId);
        Application.OpenURL(supportUrl);
    }

    /// <summary>
    /// Returns the trace log identifier. If any step throws, it returns the exception message
    /// instead, so callers always get a string to attach.
    /// </summary>
    public static string SendTraceLog()
    {
        try
        {
            string traceLogData = MideRel.JellyServiceLocator.TraceLogManager.ExtractLogAsClearText("Main");
            
            //Construct the tracelog id
            string baseTracelogId = JellyUniqueIdentifierUtil.GetUniqueIdentifier() + ":" +
                                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToShortTimeString()));
            // The base id is the unique identifier, a colon, and the Base64 of the local short
            // time string. Non-production builds add a "DEV CLIENT: " prefix.
            string playerTracelogId = GetTracelogId(baseTracelogId);

            SendTracelogToConsoleIfDevelopmentOrEditor(playerTracelogId, traceLogData);

            // The email subject is "TraceLog " followed by the identifier, and the same identifier
            // is returned to the caller.
            SendGridClient.Instance.SendEmail("TraceLog " + playerTracelogId, traceLogData);
            return playerTracelogId;
        }
        catch (Exception e)
        {
            // The message then stands in place of the identifier in the support link or email.
            return e.Message;
        }

    }

    private static string GetTracelogId(string baseTracelogId)
    {
        if (MideRel.JellyServiceLocator.GameConfig.IsProduction)
        {
            return baseTracelogId;
        }
        else
        {
            return "DEV CLIENT: " + baseTracelogId;
        }
    }

    private static void SendTracelogToConsoleIfDevelopmentOrEditor(string traceLogId, string traceLogData)
    {
    }

    /// <summary>
    /// Logs the identifier first, then logs each row of the trace log separately inside a Unity
    /// rich-text color tag.
    /// </summary>
    private static void SendColoredTracelogToConsoleIfEditor(string traceLogId, string traceLogData, string colorName)
    {
        Debug.Log("TRACELOG ID: " + traceLogId);
        var traceLogDataRows = traceLogData.Split('\n');
        foreach (var traceLogDataRow in traceLogDataRows)
        {
            Debug.Log("<color=" + colorName + ">TRACELOG: " + traceLogDataRow + "</color>");    
        }
    }

    private static void SendSupportEmail()
    {
        var loginResponse = LoginResponseContainer.LoginResponse;

        string supportEmail = loginResponse.GetDynamicParameterByName("SupportEmail");
        string supportTitle = loginResponse.GetDynamicParameterByName("SupportTitle");
        string baseSupportBodyText = loginResponse.GetDynamicParameterByName("SupportBody");
        Debug.Log("Opening support email");

        // If any of the three parameters is missing, the method logs and returns. It opens nothing
        // and sends no trace log.
        if (supportEmail == null || supportTitle == null || baseSupportBodyText == null)
        {
            JellyLog.Log("Error retrieving support parameters");
            return;
        }

        // EscapeURL encodes spaces as '+', which would show literally in a mailto subject or body,
        // so they are rewritten as %20.
        supportTitle = WWW.EscapeURL(supportTitle).Replace("+", "%20");
        string tracelogId = SendTraceLog();
        // The diagnostic block is appended after a blank line below the configured body text, and
        // the whole body is escaped together below.
        baseSupportBodyText = baseSupportBodyText + "\n\n" + GetSupportEmailData(tracelogId);

        string mailTo = string.Format("mailto:{0}?subject={1}&body={2}",
                                      supportEmail,
                                      supportTitle,
                                      WWW.EscapeURL(baseSupportBodyText).Replace("+", "%20"));
        Debug.Log("Opening support mail");
        Application.OpenURL(mailTo);
    }

    public static void OpenFanPage()
    {
        Application.OpenURL(COMPANY_CKM_PAGE);
    }

    public static void OpenStudioPage()
    {
        Application.OpenURL(WEBSITE_URL);
    }

    public static void OpenAppInStore()
    {
        Application.OpenURL("market://details?id=com.example.slotgame");
    }

    /// <summary>
    /// Builds the support page query string. The combined secret keys are cut to at most 1000
    /// characters; for example, a 1500-character string sends only its first 1000. Every value
    /// except the trace log identifier is URL-escaped.
    /// </summary>
    private static string GetSupportParamters(string traceLogId)
    {
        string secretKeys = SaveManager.AllSecretKeys;
        int maxLength = secretKeys.Length < 1000 ? secretKeys.Length : 1000;
        CKMClient ckmClient = JellyServiceLocator.CkmClient;
        return string.Format("?SK={0}&ASK={1}&FBID={2}&Name={3}&Platform={4}&OS={5}&Spins={6}&ipu={7}&TLID={8}",
                             WWW.EscapeURL(ckmClient.SecretKey),
                             WWW.EscapeURL(secretKeys.Substring(0, maxLength)),
                             WWW.EscapeURL(JellyServiceLocator.PirateKingsFacebook.UserId),
                             WWW.EscapeURL(LoginResponseContainer.LoginResponse.PlayerMetaData.Name),
                             WWW.EscapeURL(Application.platform.ToString()),
                             WWW.EscapeURL(SystemInfo.operatingSystem),
                             WWW.EscapeURL(GameManager.Instance.Spins.ToString()),
                             WWW.EscapeURL(LoginResponseContainer.LoginResponse.IPU.ToString()),
                             traceLogId);
    }

    /// <summary>
    /// Builds the plain-text block for the support email, framed by divider lines. Here the
    /// combined secret keys are included in full, with no 1000-character cut.
    /// </summary>
    private static string GetSupportEmailData(string traceLogId)
    {
        CKMClient ckmClient = JellyServiceLocator.CkmClient;
        return string.Format("\nPlease do not delete the text below this line\n" +
                            "=============================================\n" +
                            "UTC Time: {0}\nGame Version: {1}\nFB ID: {2}\nGame ID: {3}\nAll Game ID: {4}\nIngame Name: {5}\n" +
                            "Platform: {6}\nDevice: {7}\nOS Version: {8}\nRemaining Spins: {9}\nNTVX: {10} {11}_{12}\nTRACEID: {13}\n=============================================",
                             DateTime.UtcNow,
                             JellyServiceLocator.GameConfig.BuildGameVersion,
                             JellyServiceLocator.PirateKingsFacebook.UserId,
                             ckmClient.SecretKey,
                             SaveManager.AllSecretKeys,
                             LoginResponseContainer.LoginResponse.PlayerMetaData.Name,
                             Application.platform,
                             SystemInfo.deviceModel,
                             SystemInfo.operatingSystem,
                             GameManager.Instance.Spins,
                             LoginResponseContainer.LoginResponse.IPU,
                             LoginResponseContainer.LoginResponse.Oru,
                             LoginResponseContainer.LoginResponse.Or,
                             traceLogId);
    }


    public static void OpenPage(string redirectLink)
    {
        if (!redirectLink.ToLower().Contains(HTTP_PREFIX) && !redirectLink.ToLower().Contains(HTTPS_PREFIX))
        {
            redirectLink = HTTP_PREFIX + redirectLink;
        }
        Application.OpenURL(redirectLink);
    }

    public static void OpenGameCenterHelp()
    {
    }
}
