using System.Text;
using UnityEngine;

namespace PirateKings.Assets.UnityTestingAutomation.Queries
{
    /// <summary>
    /// A class that suppose to subscribe to the debug logger and cache all the logs we encounter.
    /// </summary>
    public class AutomationLog
    {
        /// <summary>
        /// Holds the current logs
        /// </summary>
        private StringBuilder _stringBuilder;

        public AutomationLog()
        {
            _stringBuilder = new StringBuilder();
            SubscribeTologMessageReceivedThreaded();
        }

        /// <summary>
        /// Append the new information in the logs buffer.
        /// </summary>
        /// <param name="condition">Message.</param>
        /// <param name="stackTrace">Stack trace.</param>
        /// <param name="type">Log type.</param>
        void MessageReceived(string condition, string stackTrace, LogType type)
        {
            // Append new log entry to the buffer
            _stringBuilder.Append(condition);
            _stringBuilder.AppendLine();
        }

        /// <summary>
        /// Returns the logs from the creation, restores the string builder and flush the logs.
        /// </summary>
        /// <returns>All the logs from the engine.</returns>
        public string GetLogs()
        {
            var logs = _stringBuilder.ToString();
            _stringBuilder = new StringBuilder();

            return logs;
        }

        /// <summary>
        /// Subscribe to the unity debugger console log events.
        /// </summary>
        void SubscribeTologMessageReceivedThreaded()
        {
            Application.logMessageReceived -= MessageReceived;
            Application.logMessageReceived += MessageReceived;
        }
    }
}
