using System;

namespace MideRel.Logs
{
    public interface IJellyLogger
    {
        event Action<LogLevelType, string> ReceivedLog;

        LogLevelType MinLogLevel { get; set; }

        void Log(string message, LogLevelType logLevel = LogLevelType.Log, params object[] parameters);
    }
}
