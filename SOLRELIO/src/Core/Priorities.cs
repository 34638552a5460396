namespace SOLRELIO.Core
{
    /// <summary>
    /// Order in which queued device requests are served, most urgent last.
    /// </summary>
    public enum Priorities
    {
        Low,
        Local,
        Normal,
        Event,
        High
    }
}
