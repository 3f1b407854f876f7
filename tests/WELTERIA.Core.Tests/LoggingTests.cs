/*
 * Checks the logging tree and the two built-in loggers. A Log holds ILogger sinks and can create
 * sub-logs. A message written to a sub-log reaches the sinks of every ancestor, root first, and
 * each sink sees the names of the sub-logs below its own Log, followed by the call's own tags.
 * RecordingLogger collects each call as one string in a shared list, so the order across sinks can
 * be asserted. The console and file tests redirect or create output and restore or delete it in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELTERIA.Core.Loggers;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Appends "name TYPE [tags] message" to a list that several loggers share, so one list
        /// shows the order in which the sinks were called.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            private readonly string _name;
            private readonly List<string> _lines;

            public bool Disposed { get; private set; }

            public RecordingLogger(string name, List<string> lines)
            {
                _name = name;
                _lines = lines;
            }

            public void WriteDebug(string message, params string[] tags) => Write("DBG", message, tags);
            public void WriteInfo(string message, params string[] tags) => Write("NFO", message, tags);
            public void WriteWarning(string message, params string[] tags) => Write("WRN", message, tags);
            public void WriteError(string message, params string[] tags) => Write("ERR", message, tags);
            /// <summary>
            /// Only records disposal, so the test can see that disposing a Log reaches its sinks.
            /// </summary>
            public void Dispose() => Disposed = true;

            private void Write(string type, string message, string[] tags)
            {
                _lines.Add($"{_name} {type} [{string.Join(",", tags)}] {message}");
            }
        }

        [Fact]
        public void J07_SubLogsTagAndForwardToParents()
        {
            var lines = new List<string>();
            var root = new Log();
            var rootLogger = new RecordingLogger("root", lines);
            root.AddLogger(rootLogger);
            var net = root.CreateSubLog("Net");
            net.AddLogger(new RecordingLogger("net", lines));
            var tcp = net.CreateSubLog("Tcp");
            tcp.AddLogger(new RecordingLogger("tcp", lines));

            tcp.Info("x", "t");
            // Tags build up from the root downward: root gets Net and Tcp before the call tag t,
            // net gets only Tcp and t, and tcp gets only t. Ancestors are written before the
            // sub-log itself.
            Assert.Equal(new[] { "root NFO [Net,Tcp,t] x", "net NFO [Tcp,t] x", "tcp NFO [t] x" }, lines);
            Assert.Same(root, tcp.Root);
            Assert.Same(net, tcp.Parent);

            lines.Clear();
            // The generic overload tags entries with the type's simple name.
            root.CreateSubLog<LoggingTests>().Warning("w");
            net.Debug("d");
            // Exception logs at error level, as the exception's full type name, a colon and its
            // message.
            tcp.Exception(new InvalidOperationException("boom"), "e");
            Assert.Equal(new[]
            {
                "root WRN [LoggingTests] w",
                "root DBG [Net] d", "net DBG [] d",
                "root ERR [Net,Tcp,e] System.InvalidOperationException: boom", "net ERR [Tcp,e] System.InvalidOperationException: boom", "tcp ERR [e] System.InvalidOperationException: boom",
            }, lines);

            lines.Clear();
            root.Exception("failed", new ArgumentException("arg"));
            // FullException writes more than the message; only the outer text and the inner
            // exception's type and message are checked, so the layout of the rest may vary.
            root.FullException("full", new ArgumentException("arg", new FormatException("inner")));
            Assert.Equal("root ERR [] failed: System.ArgumentException: arg", lines[0]);
            Assert.StartsWith("root ERR [] full: System.ArgumentException: arg", lines[1]);
            Assert.Contains("System.FormatException: inner", lines[1]);

            // After root is disposed, its disposed sink no longer receives net's messages, while
            // net's own sink still does.
            root.Dispose();
            Assert.True(rootLogger.Disposed);
            lines.Clear();
            net.Error("after");
            Assert.Equal(new[] { "net ERR [] after" }, lines);
        }

        [Fact]
        public void J08_ConsoleLoggerWritesTaggedLines()
        {
            // Console.Out belongs to the whole process, so it is swapped for a StringWriter and
            // restored in finally.
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var logger = new ConsoleLogger.ConsoleLoggerFactory().Create(null);
                logger.WriteInfo("hello", "a", "b");
                logger.WriteError("bad");
                logger.Dispose();
                // Writes after Dispose are dropped, which is why only two lines come out.
                logger.WriteInfo("dropped");
            }
            finally
            {
                Console.SetOut(saved);
            }

            var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            // Each line starts with a bracketed timestamp in milliseconds, then the level, then
            // each tag in its own brackets.
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\]\[NFO\]\[a\]\[b\] hello$", lines[0]);
            Assert.Matches(@"^\[[^]]+\]\[ERR\] bad$", lines[1]);
        }

        [Fact]
        public void J09_FileLoggerWritesSelectedLevelsToDatedFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // The path is a format string filled in with the current time, so {0:yyyyMM} names
                // a monthly folder and {0:yyyyMMdd} a daily file; folders that do not exist yet
                // are created. The text after '>' picks the levels, here INFO and err joined by
                // '|', in any letter case.
                var logger = new FileLogger.Factory().Create(Path.Combine(dir, "{0:yyyyMM}", "app_{0:yyyyMMdd}.log") + ">INFO|err");
                WriteAllLevels(logger);

                var lines = File.ReadAllLines(Path.Combine(dir, $"{DateTime.Now:yyyyMM}", $"app_{DateTime.Now:yyyyMMdd}.log"));
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\]\[NFO\]\[t\] info$", lines[0]);
                Assert.EndsWith("[ERR][t] error", lines[1]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData(">dbg + WARNING", "DBG,WRN")]
        [InlineData("", "NFO,WRN,ERR")]
        [InlineData("> ", "NFO,WRN,ERR")]
        public void FileLoggerFlagForms(string flags, string expectedTypes)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                var path = Path.Combine(dir, "log.txt");
                WriteAllLevels(new FileLogger.Factory().Create(path + flags));

                // Splitting "[time][TYPE]..." on ']' makes "[TYPE" the second part, which is then
                // trimmed down to the level.
                var types = File.ReadAllLines(path).Select(l => l.Split(']')[1].TrimStart('['));
                Assert.Equal(expectedTypes, string.Join(",", types));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FileLoggerRejectsEmptyConfigAndBlankPath()
        {
            Assert.Throws<ArgumentException>(() => new FileLogger.Factory().Create(""));
            // The constructor takes the path plus four flags, and it refuses a path that is only
            // whitespace.
            Assert.Throws<ArgumentException>(() => new FileLogger(" ", true, true, true, true));
        }

        private static void WriteAllLevels(ILogger logger)
        {
            logger.WriteDebug("debug", "t");
            logger.WriteInfo("info", "t");
            logger.WriteWarning("warning", "t");
            logger.WriteError("error", "t");
            logger.Dispose();
        }
    }
}
