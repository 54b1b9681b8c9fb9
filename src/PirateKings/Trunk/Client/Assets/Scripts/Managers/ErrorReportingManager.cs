/*
 * Forwards Unity log messages to a remote error-report URL and a local trace log. InitLogger reads
 * settings from the prelogin data and subscribes OnLogCallback to Application.logMessageReceived.
 * Each message is then filtered by level and ignored phrases, truncated, wrapped in an ErrorReport
 * with device and player details, and posted by a coroutine through SQSSender. Messages that pass
 * the filter also go to OnLogTraceLogCallback, which writes to the "Main" trace log and can email
 * that log on exceptions.
 */
using System;
using PirateKings.Framework.Services;
using UnityEngine;
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Assets.Scripts.Managers;


public class ErrorReportingManager
{
    /// <summary>
    /// Captures one log message together with the app, platform, device and player context at the
    /// time it is built. Its public fields form the posted report.
    /// </summary>
    private class ErrorReport
    {
        public string GameId;
        public string AppVersion;
        public string ErrorHint;
        public string ErrorName;
        public string Platform;
        public string PlatformVersion;
        public string RawData;
        public string PlayerId;
        public string LogLevel;
        public string DeviceModel;
        public string DeviceName;
        public string DeviceType;
        public string UnityVersion;
        public string UDID;

        public ErrorReport(string gameId, string errorHint, string errorName, string rawData, LogType logLevel)
        {
            GameId = gameId;
            ErrorHint = errorHint;
            ErrorName = errorName;
            RawData = rawData;
            Platform = Application.platform.ToString();
            PlatformVersion = SystemInfo.operatingSystem;
            AppVersion = MideRel.JellyServiceLocator.GameConfig.BuildGameVersion;
            LogLevel = logLevel.ToString();

            // PlayerId stays null until a login response exists.
            if (LoginResponseContainer.LoginResponse != null)
            {
                PlayerId = LoginResponseContainer.LoginResponse.Key;
            }

            DeviceModel = SystemInfo.deviceModel;
            DeviceName = SystemInfo.deviceName;
            DeviceType = SystemInfo.deviceType.ToString();
            UnityVersion = Application.unityVersion;
            UDID = JellyUniqueIdentifierUtil.GetUniqueIdentifier();
        }
    }

    private string[] _ignoredPhrases;
    private PreloginData.LogLevelType _minLogLevel;
    private PreloginData.LogLevelType _minTraceLogLevel;
    private string _reportUrl;
    private string _gameId;
    private const string ERROR_REPORT_MESSAGE_TYPE = "ErrorReport";
    /// <summary>
    /// Caps both condition and stack trace length; the prelogin value replaces it only once a log
    /// URL is present.
    /// </summary>
    private int _maxLogMessageLength = 10000;
    private bool _didSendBugReport = true;
    [Inject]
    public ICoroutineService CoroutineService
    {
        get;
        set;
    }

    /// <summary>
    /// Returns without subscribing when the data is null or has no log URL, though URL and game id
    /// are still stored in the second case. Exceptions are logged through Debugger instead of
    /// thrown.
    /// </summary>
    public void InitLogger(PreloginData preloginData)
    {
        try
        {
            if (preloginData == null)
            {
                return;
            }

            _reportUrl = preloginData.LogURL;
            _gameId = preloginData.GameId;
            if (String.IsNullOrEmpty(_reportUrl))
            {
                return;
            }

            _maxLogMessageLength = preloginData.MaxLogMessageLength;
            _minLogLevel = preloginData.LogLevel;
            _ignoredPhrases = preloginData.IgnoredLogPhrases;
            _minTraceLogLevel = preloginData.TraceLogUnityLogLevel;
            // Removing before adding keeps a single subscription when InitLogger runs more than
            // once.
            Application.logMessageReceived -= OnLogCallback;
            Application.logMessageReceived += OnLogCallback;
        }
        catch (Exception exception)
        {
            Debugger.Log(exception.Message,Debugger.LogLevelType.Error);
        }
    }
    /// <summary>
    /// Assert counts as Error, and any unlisted log type maps to None.
    /// </summary>
    private static PreloginData.LogLevelType TranslateUnityErrorType(LogType toTranslate)
    {

        switch (toTranslate)
        {
            case LogType.Assert :
                return PreloginData.LogLevelType.Error;
            case LogType.Error :
                return PreloginData.LogLevelType.Error;
            case LogType.Warning :
                return PreloginData.LogLevelType.Warn;
            case LogType.Log :
                return PreloginData.LogLevelType.Log;
            case LogType.Exception :
                return PreloginData.LogLevelType.Exception;
        }
        return PreloginData.LogLevelType.None;
    }
    private bool  ShouldSendErrorReport(string condition, string stacktrace, LogType type)
    {
        if (string.IsNullOrEmpty(_reportUrl) || string.IsNullOrEmpty(condition))
        {
            return false;
        }

        // Relies on the numeric order of LogLevelType: a message whose mapped level is below the
        // configured minimum is dropped.
        if (TranslateUnityErrorType(type) < _minLogLevel)
        {
            return false;
        }

        if (_ignoredPhrases != null)
        {
            // Each phrase is a plain substring test against the lower-cased message.
            var lowerCaseCondition = condition.ToLower();
            foreach (var ignoredPhrase in _ignoredPhrases)
            {
                if (lowerCaseCondition.Contains(ignoredPhrase))
                {
                    // we found that this log is ignored
                    return false;
                }
            }
            
        }
        return true;
    }

    private void OnLogTraceLogCallback(string condition, string stacktrace, LogType type)
    {
        // Failures while writing or mailing are swallowed, so this handler does not throw back
        // into Unity's log dispatch.
        try
        {
            var didWriteToTraceLogFile=TranslateUnityErrorType(type) >= _minTraceLogLevel;
            if (didWriteToTraceLogFile)
            {
                MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("LOG:    " + type + ":    " + condition + ":    " + stacktrace, "Main");

            }

            //send tracelog to emailservice when receiving an exception

            var preloginManager = MideRel.JellyServiceLocator.PreloginManager;
            // When enabled, each exception mails the whole "Main" trace log, with a subject built
            // from the device identifier.
            if (preloginManager.Data.TraceLogSendOnException)
            {
                if (type == LogType.Exception)
                {
                    var logText = MideRel.JellyServiceLocator.TraceLogManager.ExtractLogAsClearText("Main");
                    var emailId = JellyUniqueIdentifierUtil.GetUniqueIdentifier() + ":EXCEPTION";
                    SendGridClient.Instance.SendEmail("TraceLog " + emailId, logText);

                }
            }
        }
        catch
        {
        }
    }



    private void   OnLogCallback(string condition, string stacktrace, LogType type)
    {
        try
        {
            // This return also skips the trace-log step at the end, so filtered messages reach
            // neither destination.
            if (!ShouldSendErrorReport(condition, stacktrace, type))
            {
                 
                return;
            }
            // With a cap of 10000, a 12000-character message keeps its first 10000 characters; the
            // trimmed text also goes to the trace log.
            if (!(String.IsNullOrEmpty(condition)) && condition.Length > _maxLogMessageLength)
            {
                condition = condition.Substring(0, _maxLogMessageLength);
            }

            if (!(String.IsNullOrEmpty(stacktrace)) && stacktrace.Length > _maxLogMessageLength)
            {
                stacktrace = stacktrace.Substring(0, _maxLogMessageLength);
            }

            var errorReport = new ErrorReport(_gameId, String.Empty, condition, stacktrace, type);
            // The post runs as a coroutine, so the handler returns before the report is sent.
            CoroutineService.StartCoroutine(SQSSender.PostReport(_reportUrl, errorReport, ERROR_REPORT_MESSAGE_TYPE));
        }
        catch
        {
        }
        // Still runs after a failure in the block above, because that exception is swallowed.
        OnLogTraceLogCallback(condition, stacktrace, type);
    }
}
