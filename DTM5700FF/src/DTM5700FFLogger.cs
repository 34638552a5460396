/*
 * Adapts ILogger to the DTM's Log method. Each call forwards the message with a level name as the
 * first argument, and the LogType argument is never passed on.
 */
using System;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FF
{
    public class DTM5700FFLogger : ILogger
    {
        private I5700FFDeviceDtm _DtmBO = null;

        /// <summary>
        /// Every logging call goes through this DTM, so it has to be non-null before any method
        /// here is used.
        /// </summary>
        public DTM5700FFLogger(I5700FFDeviceDtm dtmBO)
        {
            _DtmBO = dtmBO;
        }
        public void Debug(string message, LogType type)
        {
            _DtmBO.Log("Debug", message);
        }

        public void Info(string message, LogType type)
        {
            _DtmBO.Log("Info", message);
        }

        public void Warning(string message, LogType type)
        {
            _DtmBO.Log("Warning", message);
        }

        public void Error(string message, LogType type)
        {
            _DtmBO.Log("Error", message);
        }

        public void Fatal(string message, LogType type)
        {
            _DtmBO.Log("Fatal", message);
        }

        /// <summary>
        /// Exceptions are logged at the "Error" level, with the exception's string form appended
        /// directly after the message.
        /// </summary>
        public void Exception(string message, Exception ex, LogType type)
        {
            _DtmBO.Log("Error", message + ex);
        }

        public void EnterBlockMessage(string message, LogType type)
        {
            _DtmBO.Log("EnterBlock", message);
        }

        public void LeaveBlockMessage(string message, LogType type)
        {
            _DtmBO.Log("LeaveBlock", message);
        }
    }
}
