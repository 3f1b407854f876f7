using System;
using System.IO;
using WELTERIA.Core.Configuration;
using WELTERIA.Core.Loggers;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core.Example
{
    /// <summary>
    /// Reads the request file named by the argument request=PATH, logs its Type header and user,
    /// and prints the reply built for it as JSON. WELTERIA.LogFilepath, from the environment or an
    /// argument, adds a log file.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Arguments are merged last, so they win over environment variables.
            var config = AppConfig.CreateBuilder(false)
                .MergeWith(new EnvironmentVariablesConfigReader().Read())
                .MergeWith(new ProgramArgumentsConfigReader(args).Read())
                .Build();

            var log = new Log();
            MessageResponse response;
            try
            {
                log.AddLogger(new ConsoleLogger.ConsoleLoggerFactory().Create(null));
                if (config.TryGetLogFilepath(out var logFilepath))
                    log.AddLogger(new FileLogger.Factory().Create(logFilepath));

                MessageRequest request;
                using (var stream = File.OpenRead(config["request"]))
                    request = stream.DeserializeTo<MessageRequest>();

                var requestLog = log.CreateSubLog("Request");
                var user = request.Headers.GetUserInfo();
                requestLog.Info($"Type: {request.Headers.GetMessageType()}");
                requestLog.Info($"User: {user?.Name}");

                response = request.ResponseWith(new { Echo = request.Content, User = user?.Name });
            }
            finally
            {
                // The loggers write on a foreground thread; disposing them writes what is queued
                // and lets the program end.
                log.Dispose();
            }

            Console.WriteLine(response.JsonSerializeToString());
        }
    }
}
