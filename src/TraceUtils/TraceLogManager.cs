using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TraceUtils
{
    public class TraceLogManager
    {
        #region Private Fields

        private const string DEFAULT_CATEGORY = "Main";

        private readonly Dictionary<string, Queue<string>> _logs = new Dictionary<string, Queue<string>>();
        private int _maxEntries;
        private bool _logToUnity;

        #endregion

        #region Public Methods

        public void Initialize(int maxEntries, bool logToUnity)
        {
            _maxEntries = maxEntries;
            _logToUnity = logToUnity;
        }

        public void WriteEntry(string entry, string category = DEFAULT_CATEGORY)
        {
            if (_logToUnity)
            {
                Debug.Log(string.Format("[{0}] {1}", category, entry));
            }

            if (_maxEntries <= 0)
            {
                return;
            }

            Queue<string> log;
            if (!_logs.TryGetValue(category, out log))
            {
                log = new Queue<string>();
                _logs[category] = log;
            }

            log.Enqueue(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, entry));
            while (log.Count > _maxEntries)
            {
                log.Dequeue();
            }
        }

        public string ExtractLogAsClearText(string category)
        {
            Queue<string> log;
            if (!_logs.TryGetValue(category, out log))
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            foreach (string entry in log)
            {
                builder.AppendLine(entry);
            }

            return builder.ToString();
        }

        public void DeleteLog(string category)
        {
            _logs.Remove(category);
        }

        #endregion
    }
}
