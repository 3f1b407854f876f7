/*
 * Console logger that colours each line by level. Each Write* method only packs the message, level
 * tag, colour and tags into a LogData and hands it to a SynchronousProcessing built with the
 * printing callback, so the printing is done by that callback rather than by the caller's own
 * statement. After Dispose the processing reference is null and later entries are dropped.
 */
using WELTERIA.Core.Threading;
using System;
using System.Linq;

namespace WELTERIA.Core.Loggers
{
    public class ConsoleLogger : ILogger, IDisposable
    {
        private SynchronousProcessing<LogData> _syncProcessing;

        public ConsoleLogger()
        {
            _syncProcessing = new SynchronousProcessing<LogData>(WriteToConsole);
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
            public ConsoleColor Color { get; }
            public string Type { get; }
            public string[] Tags { get; }
            public string Message { get; }
            public DateTime Timestamp { get; }

            public LogData(ConsoleColor color, string type, string[] tags, string message)
            {
                Color = color;
                Type = type;
                Tags = tags;
                Message = message;
                // Taken when the entry is created, so the printed time is when the caller logged,
                // not when the line was finally printed.
                Timestamp = DateTime.Now;
            }
        }


        public void WriteDebug(string message, params string[] tags)
        {
            WriteToConsole(ConsoleColor.Gray, "DBG", tags, message);
        }

        public void WriteInfo(string message, params string[] tags)
        {
            WriteToConsole(ConsoleColor.White, "NFO", tags, message);
        }

        public void WriteWarning(string message, params string[] tags)
        {
            WriteToConsole(ConsoleColor.Yellow, "WRN", tags, message);
        }

        public void WriteError(string message, params string[] tags)
        {
            WriteToConsole(ConsoleColor.Red, "ERR", tags, message);
        }

        private void WriteToConsole(ConsoleColor color, string type, string[] tags, string message)
        {
            _syncProcessing?.AddData(new LogData(color, type, tags, message));
        }
        
        private void WriteToConsole(LogData log)
        {
            // The previous colour is restored in finally, and any console failure is swallowed so
            // a logging error never escapes the callback. Each tag gets its own brackets, so tags
            // {"Net","Auth"} print as [Net][Auth] right after the level tag.
            ConsoleColor savedColor = Console.ForegroundColor;
            try
            {
                Console.ForegroundColor = log.Color;
                Console.WriteLine($"[{log.Timestamp:yyyy-MM-dd HH:mm:ss.fff}][{log.Type}]" + string.Join(string.Empty, log.Tags.Select(p => $"[{p}]")) + " " + log.Message);
            }
            catch { }
            finally { Console.ForegroundColor = savedColor; }
        }

        public class ConsoleLoggerFactory : ILoggerFactory
        {
            public string Id => "ConsoleLogger";

            /// <summary>
            /// The configuration string is ignored; every call returns a new logger.
            /// </summary>
            public ILogger Create(string configString)
            {
                return new ConsoleLogger();
            }
        }
    }
}
