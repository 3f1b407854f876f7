/*
 * Appends log lines to a file whose path may contain environment variables and a date pattern. The
 * factory parses a "path>flags" string into the path and the levels to keep. Each Write* method
 * drops levels that were not enabled, then queues a LogData to a SynchronousProcessing whose
 * callback formats the line and appends it. File and folder errors are swallowed, so the logger
 * does not throw once built. After Dispose, entries are dropped.
 */
using WELTERIA.Core.Text;
using WELTERIA.Core.Threading;
using System;
using System.IO;
using System.Linq;

namespace WELTERIA.Core.Loggers
{
    public class FileLogger : ILogger, IDisposable
    {
        private SynchronousProcessing<LogData> _syncProcessing;

        private readonly string _logFilepath;
        private readonly bool _logDbg;
        private readonly bool _logNfo;
        private readonly bool _logWrn;
        private readonly bool _logErr;

        public FileLogger(string logFilepath, bool logDebug, bool logInfo, bool logWarning, bool logError)
        {
            if (logFilepath.IsBlank())
                throw new ArgumentException("'logFilepath' cannot be null or whitespace.", nameof(logFilepath));

            _syncProcessing = new SynchronousProcessing<LogData>(WriteToFile);
            // Environment variables are expanded once here, as in %TEMP%\app.log; a {0} date
            // pattern is kept and applied to each entry later.
            _logFilepath = Environment.ExpandEnvironmentVariables(logFilepath);
            _logDbg = logDebug;
            _logNfo = logInfo;
            _logWrn = logWarning;
            _logErr = logError;

            try
            {
                // Creates the folder up front for the current date. A bare file name gives an
                // empty directory name, which makes CreateDirectory throw; that error and any
                // other are ignored because each write creates the folder again anyway.
                Directory.CreateDirectory(Path.GetDirectoryName(String.Format(_logFilepath, DateTime.Now)));
            }
            catch { }
        }

        public void Dispose()
        {
            if (_syncProcessing != null)
            {
                _syncProcessing.Dispose();
                _syncProcessing = null;
            }
        }

        private class LogData
        {
            public string Type { get; }
            public string[] Tags { get; }
            public string Message { get; }
            public DateTime Timestamp { get; }

            public LogData(string type, string[] tags, string message)
            {
                Type = type;
                Tags = tags;
                Message = message;
                // This timestamp decides both the printed time and, through the path format, which
                // file the line goes to.
                Timestamp = DateTime.Now;
            }
        }

        public void WriteDebug(string message, params string[] tags)
        {
            if (_logDbg)
                WriteToFile("DBG", tags, message);
        }

        public void WriteInfo(string message, params string[] tags)
        {
            if (_logNfo)
                WriteToFile("NFO", tags, message);
        }

        public void WriteWarning(string message, params string[] tags)
        {
            if (_logWrn)
                WriteToFile("WRN", tags, message);
        }

        public void WriteError(string message, params string[] tags)
        {
            if (_logErr)
                WriteToFile("ERR", tags, message);
        }

        private void WriteToFile(string type, string[] tags, string message)
        {
            _syncProcessing?.AddData(new LogData(type, tags, message));
        }

        private void WriteToFile(LogData log)
        {
            try
            {
                // The path is run through String.Format with the entry timestamp. A path like
                // "{0:yyyyMM}/app_{0:yyyyMMdd}.log" therefore starts a new file each day, in a
                // folder made when needed. Braces that are not a valid format make every write
                // fail silently.
                var logFilepath = String.Format(_logFilepath, log.Timestamp);
                // GetFullPath makes a bare file name resolve against the current directory, so
                // GetDirectoryName does not return an empty string here.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFilepath)));
                File.AppendAllText(logFilepath, $"[{log.Timestamp:yyyy-MM-dd HH:mm:ss.fff}][{log.Type}]" + string.Join(string.Empty, log.Tags.Select(p => $"[{p}]")) + " " + log.Message + Environment.NewLine);
            }
            catch { }
        }

        public class Factory : ILoggerFactory
        {
            public string Id => "FileLogger";

            public ILogger Create(string configString)
            {
                if (string.IsNullOrEmpty(configString))
                    throw new ArgumentException("'configString' cannot be null or empty.", nameof(configString));

                // Expected form is "path>flags". For example "logs\{0:yyyyMMdd}.log>dbg + ERR"
                // splits into the path and "dbg + ERR", whose trimmed flags "dbg" and "ERR" turn
                // on debug and error only, since short or long names match case-insensitively.
                var parts = configString.Split('>');
                // Any other split count, with no '>' or more than one, takes the whole string as
                // the path with the default levels: info, warning and error, but not debug.
                if (parts.Length == 2 && parts[1].NotBlank())
                {
                    string[] flags = parts[1].Split(new[] {'|', '+'}, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToArray();
                    return new FileLogger(parts[0]
                                    , flags.Contains("DBG", StringComparer.OrdinalIgnoreCase) || flags.Contains("DEBUG", StringComparer.OrdinalIgnoreCase)
                                    , flags.Contains("NFO", StringComparer.OrdinalIgnoreCase) || flags.Contains("INFO", StringComparer.OrdinalIgnoreCase)
                                    , flags.Contains("WRN", StringComparer.OrdinalIgnoreCase) || flags.Contains("WARNING", StringComparer.OrdinalIgnoreCase)
                                    , flags.Contains("ERR", StringComparer.OrdinalIgnoreCase) || flags.Contains("ERROR", StringComparer.OrdinalIgnoreCase)
                                    );
                }
                else
                {
                    // Blank flags after a single '>' leave the path before it.
                    return new FileLogger(parts.Length == 2 ? parts[0] : configString, false, true, true, true);
                }
            }
        }
    }
}
