using System;
using System.IO;
using System.Xml.Linq;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Writes log entries to a file in the log folder. logConfig.xml, when present, gives the
    /// file name and the lowest level written (Debug, Info, Error):
    /// &lt;logConfig fileName="DTM.log" level="Debug"/&gt;.
    /// Entries of the event log type also go to standard error, which stands for the system event log.
    /// </summary>
    public class Logger : ILogger
    {
        private enum Level { Debug, Info, Error }

        private readonly string _FilePath;
        private readonly LogType _EventType;
        private readonly Level _MinLevel = Level.Debug;
        private static readonly object _Lock = new object();

        public Logger(string logDataPath, string configPath, LogType fileType, LogType eventType)
        {
            _EventType = eventType;
            string fileName = "SOLRELIO.log";
            if (File.Exists(configPath))
            {
                XElement root = XDocument.Load(configPath).Root;
                fileName = (string)root.Attribute("fileName") ?? fileName;
                Enum.TryParse((string)root.Attribute("level") ?? "Debug", true, out _MinLevel);
            }
            Directory.CreateDirectory(logDataPath);
            _FilePath = Path.Combine(logDataPath, fileName);
        }

        public string FilePath { get { return _FilePath; } }

        public void Error(string message, LogType logType = LogType.Application) { Write(Level.Error, message, logType); }
        public void Debug(string message, LogType logType = LogType.Application) { Write(Level.Debug, message, logType); }
        public void Info(string message, LogType logType = LogType.Application) { Write(Level.Info, message, logType); }

        public void Exception(string message, Exception exception, LogType logType = LogType.Application)
        {
            Write(Level.Error, message + " " + exception, logType);
        }

        private void Write(Level level, string message, LogType logType)
        {
            if (level < _MinLevel)
            {
                return;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, logType, message);
            lock (_Lock)
            {
                // Shared, so that another process with the DTM loaded can append too; a line that
                // cannot be written then is dropped rather than failing the DTM's work.
                try
                {
                    using (var stream = new FileStream(_FilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(line);
                    }
                }
                catch (IOException)
                {
                }
            }
            if (logType == _EventType)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
