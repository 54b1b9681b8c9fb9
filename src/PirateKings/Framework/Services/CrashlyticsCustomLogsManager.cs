using MideRel.Facebook.DataTypes.SdkCallResults;

namespace PirateKings.Framework.Services
{
    public static class CrashlyticsCustomLogsManager
    {
        private const string LOG_FORMAT = "Crashlytics custom exception [{0}] {1}: {2}";

        public static void LogFail(CrashlyticsCustomExceptionType type, string name, string reason)
        {
            Debugger.Log(string.Format(LOG_FORMAT, type, name, reason), Debugger.LogLevelType.Error);
        }

        public static void LogAppsFlyerInitializeFailure(string error)
        {
            LogFail(CrashlyticsCustomExceptionType.AppsFlyer, "InitializeFailure", error);
        }

        public static void LogFacebookFailure(string failMessage, FacebookSdkCallFailReason failReason)
        {
            LogFail(CrashlyticsCustomExceptionType.Facebook, failReason.ToString(), failMessage);
        }
    }
}
