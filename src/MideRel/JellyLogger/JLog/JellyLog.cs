/*
 * Gives a static entry point for logging. Every call is forwarded to one shared UnityLogger
 * created in the static constructor, and that logger's ReceivedLog is raised again as this class's
 * own static event. MinLogLevel reads and writes the shared logger's level, so changing it affects
 * every caller.
 */
using System;
using MideRel.Extensions;

namespace MideRel.Logs
{
    public static class JellyLog
    {
        #region Public Events

        public static event Action<LogLevelType, string> ReceivedLog;

        #endregion

        #region Private Static Fields

        private static readonly IJellyLogger JellyLogger;

        #endregion

        #region Constructors

        static JellyLog()
        {
            JellyLogger = new UnityLogger();

            MinLogLevel = LogLevelType.Trace;

            // Subscribed once in the static constructor, so the static ReceivedLog fires for every
            // message the shared logger lets through, including messages logged via
            // InternalLogger.
            JellyLogger.ReceivedLog += LoggerOnReceivedLog;
        }

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Exposes the same instance Log uses, so changing IsEnabled or LogPrefix on it also
        /// changes JellyLog.Log output.
        /// </summary>
        public static IJellyLogger InternalLogger
        {
            get { return JellyLogger; }
        }

        public static LogLevelType MinLogLevel
        {
            get { return JellyLogger.MinLogLevel; }
            set { JellyLogger.MinLogLevel = value; }
        }

        #endregion

        #region Private Static Methods

        private static void LoggerOnReceivedLog(LogLevelType logLevel, string message)
        {
            ReceivedLog.SafeInvoke(logLevel, message);
        }

        #endregion

        #region Public Static Methods

        public static void Log(string message, LogLevelType logLevel = LogLevelType.Log, params object[] parameters)
        {
            JellyLogger.Log(message, logLevel, parameters);
        }

        #endregion
    }
}
