/*
 * Formats log messages with level, clock time, frame number and an optional prefix. It drops
 * messages below a minimum level, or all messages when disabled. The text then goes to ReceivedLog
 * subscribers and then to the overridable OnLogged hook, in that order. Subclasses send the text
 * to an actual output by overriding OnLogged.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace MideRel.Logs
{
    public class BasicLogger : IJellyLogger
    {
        #region Public Events

        public event Action<LogLevelType, string> ReceivedLog;

        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the parameterless constructor first, so the default level and the enabled flag
        /// are set before the prefix.
        /// </summary>
        public BasicLogger(string logPrefix)
            : this()
        {
            LogPrefix = logPrefix;
        }

        public BasicLogger()
        {
            MinLogLevel = LogLevelType.Trace;
            IsEnabled = true;
        }

        #endregion

        #region Private Static Fields

        private const string LOG_MESSAGE_FORMAT = "[{0} ({1}) - {2}] {3}";
        private const string PREFIXED_LOG_MESSAGE_FORMAT = "[{0}] {1}";
        private const string LOG_TIME_FORMAT = "hh:mm:ss";

        #endregion

        #region Public Properties

        public string LogPrefix { get; set; }

        public LogLevelType MinLogLevel { get; set; }

        public bool IsEnabled { get; set; }

        #endregion

        #region Public Methods

        public void Log(string message, LogLevelType logLevel = LogLevelType.Log, params object[] parameters)
        {
            // Levels are compared by the enum's underlying values, so a message passes when its
            // level is at or above MinLogLevel.
            if (!IsEnabled || logLevel < MinLogLevel)
            {
                return;
            }

            // Example: prefix "Net", level Warn, message "Lost {0}" with parameter 3, at 02:05:09
            // on frame 120, gives "[Net] [WARN (02:05:09) - 120] Lost 3"; hh is a 12-hour hour.
            // With no parameters the message is used as is, so braces in it are not read as format
            // items.
            string formattedMessage = string.Format(LOG_MESSAGE_FORMAT,
                logLevel.ToString().ToUpper(), DateTime.Now.ToString(LOG_TIME_FORMAT), Time.frameCount,
                (parameters.Length > 0) ? string.Format(message, parameters) : message);

            if (!string.IsNullOrEmpty(LogPrefix))
            {
                formattedMessage = string.Format(PREFIXED_LOG_MESSAGE_FORMAT, LogPrefix, formattedMessage);
            }

            // Subscribers receive the text before OnLogged runs, so they still get it if an
            // override throws.
            ReceivedLog.SafeInvoke(logLevel, formattedMessage);

            OnLogged(logLevel, formattedMessage);
        }

        #endregion

        #region Protected Methods
        protected virtual void OnLogged(LogLevelType logLevel, string formattedMessage)
        {
        }
        #endregion
    }
}
