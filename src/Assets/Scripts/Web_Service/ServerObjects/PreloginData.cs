namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PreloginData
    {
        public enum LogLevelType
        {
            Log,
            Warn,
            Error,
            Exception,
            None
        }

        public bool IsDefaultValues;
        public string GameId;
        public string LogURL;
        public LogLevelType LogLevel;
        public int MaxLogMessageLength;
        public string[] IgnoredLogPhrases;
        public int TraceLogSize;
        public LogLevelType TraceLogUnityLogLevel;
        public int LocalCacheTime;
        public bool CloudAnalyticsOn;
        public bool LangGlobalFeatureOn;
        public bool LangAndroidFeatureOn;
        public bool LangIOSFeatureOn;
        public bool LangWebFeatureOn;
        public bool IsFriendsPermissionMandatory;
        public bool DontSendFacebookIdsToServer;
        public bool RequestPublishPermissionsOnIos9;
        public bool TraceLogSendOnException;
        public string FacebookBragURL;
    }
}
