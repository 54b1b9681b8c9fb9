namespace MideRel.Logs
{
    public enum LogLevelType
    {
        Trace,
        Log,
        Warn,
        Error,
        Exception
    }
}
