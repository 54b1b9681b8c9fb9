/*
 * Sends each message that BasicLogger has already formatted and filtered to the Unity console,
 * choosing the console method by log level.
 */
using System;
using UnityEngine;

namespace MideRel.Logs
{
    public class UnityLogger : BasicLogger
    {
        #region Constructors

        public UnityLogger(string logPrefix)
            : base(logPrefix)
        {
        }

        /// <summary>
        /// Implicitly calls the base parameterless constructor, so the Trace minimum level and
        /// enabled flag apply with no prefix.
        /// </summary>
        public UnityLogger()
        {
        }

        #endregion

        #region Private Static Fields

        private const string UNSUPPORTED_LOG_LEVEL_ERROR_FORMAT = "Log level {0} is unsupported";

        #endregion

        #region Protected Methods

        protected override void OnLogged(LogLevelType logLevel, string formattedMessage)
        {
            switch (logLevel)
            {
                // Trace and Log both go to Debug.Log; Error and Exception both go to
                // Debug.LogError.
                case LogLevelType.Trace:
                case LogLevelType.Log:
                    Debug.Log(formattedMessage);
                    break;
                case LogLevelType.Warn:
                    Debug.LogWarning(formattedMessage);
                    break;
                case LogLevelType.Error:
                case LogLevelType.Exception:
                    Debug.LogError(formattedMessage);
                    break;
                default:
                    // Reached for any level outside the five listed. ReceivedLog subscribers have
                    // already been called by this point, and the exception propagates out of Log.
                    throw new ArgumentOutOfRangeException("logLevel", string.Format(UNSUPPORTED_LOG_LEVEL_ERROR_FORMAT, logLevel));
            }
        }

        #endregion
    }
}
