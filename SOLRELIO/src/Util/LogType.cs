using System;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Where a log entry goes. One member per meaning; FileOnly is the log file alone, and members
    /// combine (FileOnly | MethodExecution).
    /// </summary>
    [Flags]
    public enum LogType
    {
        Application = 0,
        FileOnly = 1,
        EventLogOnly = 2,
        ConsoleFile = 4 | FileOnly,
        ExceptionLog = 8,
        /// <summary>The log file and the user interface.</summary>
        FileAndUI = 16 | FileOnly
    }
}
