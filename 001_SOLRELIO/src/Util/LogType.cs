namespace SOLRELIO.Util
{
    /// <summary>
    /// Where a log entry goes. One member per meaning; FileOnly is the log file alone.
    /// </summary>
    public enum LogType
    {
        Application,
        FileOnly,
        EventLogOnly
    }
}
