using UnityEngine;

public static class Debugger
{
    #region Nested Types

    public enum LogType
    {
        Console
    }

    public enum LogLevelType
    {
        Log,
        Warn,
        Error
    }

    #endregion

    #region Private Static Fields

    private static LogLevelType _minLogLevel = LogLevelType.Log;

    #endregion

    #region Public Static Methods

    public static void InitLogger(LogType logType, LogLevelType minLogLevel)
    {
        _minLogLevel = minLogLevel;
    }

    public static void Log(string message, LogLevelType logLevel = LogLevelType.Log, Object context = null)
    {
        if (logLevel < _minLogLevel)
        {
            return;
        }

        switch (logLevel)
        {
            case LogLevelType.Warn:
                Debug.LogWarning(message, context);
                break;
            case LogLevelType.Error:
                Debug.LogError(message, context);
                break;
            default:
                Debug.Log(message, context);
                break;
        }
    }

    #endregion
}
