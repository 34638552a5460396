/*
 * Logging at error, debug, info and exception levels; each call goes to LogType.Application unless
 * the caller names another type.
 */
using System;

namespace SOLRELIO.Util
{
    public interface ILogger
    {
        void Error(string message, LogType logType = LogType.Application);
        void Debug(string message, LogType logType = LogType.Application);
        void Info(string message, LogType logType = LogType.Application);
        void Exception(string message, Exception exception, LogType logType = LogType.Application);
    }
}
