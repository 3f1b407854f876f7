/*
 * Checks how AppConfig builds a case-insensitive or case-sensitive key set from environment
 * variables, name-value pairs and program arguments. Later sources override earlier ones, and the
 * typed getters expand %NAME% references.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using WELTERIA.Core.Configuration;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void J10_MergesReadersAndReadsWelteriaKeys()
        {
            // The process variable sets the value that the %WELTERIA_TEST_HOME% references below
            // expand to.
            Environment.SetEnvironmentVariable("WELTERIA_TEST_HOME", "/home/x");
            var config = AppConfig.CreateBuilder(false)
                .MergeWith(new EnvironmentVariablesConfigReader().Read())
                .MergeWith(new NameValueCollectionConfigReader(new NameValueCollection { { " WELTERIA.DefaultBasePath ", " %WELTERIA_TEST_HOME%/base " } }).Read())
                .MergeWith(new ProgramArgumentsConfigReader(new[] { "welteria.logfilepath=%WELTERIA_TEST_HOME%/log.txt", "=skipped", "noequals", " a = b=c " }).Read())
                .Set(AppConfigKeys.MessageHandlerSource, "handlers")
                .Build();

            Assert.Equal("/home/x", config["WELTERIA_TEST_HOME"]);
            // Both key and value are trimmed, and %WELTERIA_TEST_HOME% expands, giving
            // "/home/x/base".
            Assert.Equal("/home/x/base", config.GetDefaultBasePathOrDefault(null));
            Assert.True(config.TryGetLogFilepath(out var logFilepath));
            Assert.Equal("/home/x/log.txt", logFilepath);
            // " a = b=c " splits at the first '=' and both sides are trimmed, and the builder
            // ignores case, so "A" finds "a". "=skipped" has an empty key and "noequals" has no
            // '=', so neither is kept.
            Assert.Equal("b=c", config["A"]);
            Assert.False(config.ContainsKey(""));
            Assert.False(config.ContainsKey("noequals"));
            Assert.Equal("handlers", config.GetMessageHandlerSourceOrDefault(null));
            Assert.True(config.TryGetMessageHandlerSource(out _));
            Assert.False(config.TryGetLogFileTypes(out _));
            // With no stored value, the default itself is expanded.
            Assert.Equal("/home/x", config.GetLogFileTypesOrDefault("%WELTERIA_TEST_HOME%"));
            Assert.Null(config["missing"]);
            Assert.Null(config.GetExpandedValue("missing"));
        }

        [Fact]
        public void KeyCaseAndMergeOrder()
        {
            var pairs = new[] { new KeyValuePair<string, string>("k", "1"), new KeyValuePair<string, string>("K", "2") };

            // The case-sensitive config keeps both keys, while the case-insensitive one keeps a
            // single key with the later value "2".
            var sensitive = new AppConfig(true, pairs);
            Assert.Equal(2, sensitive.Count);
            Assert.Equal("1", sensitive["k"]);

            var insensitive = new AppConfig(false, pairs);
            Assert.Single(insensitive);
            Assert.Equal("2", insensitive["k"]);

            var merged = insensitive.MergeWith(new[] { new KeyValuePair<string, string>("k", "3"), new KeyValuePair<string, string>("x", "4") });
            Assert.Equal("3", merged["K"]);
            Assert.Equal("4", merged["x"]);
            Assert.Equal("dflt", merged.GetValueOrDefault("y", "dflt"));
            // MergeWith returns a new config, so the original still reads "2" and has no "x".
            Assert.Equal("2", insensitive["k"]);
            Assert.Null(insensitive["x"]);

            var builder = AppConfig.CreateBuilder(true).Set("a", "1").MergeWith(new[] { new KeyValuePair<string, string>("a", "2") });
            var built = builder.Build();
            builder.Set("a", "3");
            // The later MergeWith overrides the earlier Set, and Build takes a snapshot, so
            // setting "3" afterwards does not reach it.
            Assert.Equal("2", built["a"]);
            Assert.Null(built["A"]);
        }
    }
}
