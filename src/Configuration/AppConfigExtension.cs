/*
 * Reads AppConfig values with %NAME% environment references expanded. It also offers getters for
 * the keys in AppConfigKeys, each in a GetOrDefault form and a Try form built on the generic
 * helpers.
 */
using System;

namespace WELTERIA.Core.Configuration
{
	public static class AppConfigExtension
	{
		/// <summary>
		/// A missing key becomes null through the indexer instead of raising an exception.
		/// </summary>
		public static string GetExpandedValue(this AppConfig config, string key)
		{
			return ExpandEnvironmentVariables(config[key]);
		}

		/// <summary>
		/// A key that is present with a null value returns null, not defaultValue.
		/// </summary>
		public static string GetValueOrDefault(this AppConfig config, string key, string defaultValue)
		{
			if (!config.TryGetValue(key, out var value))
				return defaultValue;

			return value;
		}

		/// <summary>
		/// The default is expanded too: a default of %TEMP%\logs comes back with the value of TEMP
		/// substituted.
		/// </summary>
		public static string GetExpandedValueOrDefault(this AppConfig config, string key, string defaultValue)
		{
			return ExpandEnvironmentVariables(GetValueOrDefault(config, key, defaultValue));
		}

		/// <summary>
		/// Returns false when the key is missing or its stored value is null. On a miss,
		/// TryGetValue leaves expandedValue null.
		/// </summary>
		public static bool TryGetExpandedValue(this AppConfig config, string key, out string expandedValue)
		{
			if (config.TryGetValue(key, out expandedValue))
			{
				expandedValue = ExpandEnvironmentVariables(expandedValue);
				return expandedValue != null;
			}
			return false;
		}

		public static string GetDefaultBasePathOrDefault(this AppConfig config, string defaultValue)
		{
			return GetExpandedValueOrDefault(config, AppConfigKeys.DefaultBasePath, defaultValue);
		}

		public static bool TryGetDefaultBasePath(this AppConfig config, out string defaultBasePath)
		{
			return TryGetExpandedValue(config, AppConfigKeys.DefaultBasePath, out defaultBasePath);
		}

		public static string GetLogFilepathOrDefault(this AppConfig config, string defaultValue)
		{
			return GetExpandedValueOrDefault(config, AppConfigKeys.LogFilepath, defaultValue);
		}

		public static bool TryGetLogFilepath(this AppConfig config, out string logFilepath)
		{
			return TryGetExpandedValue(config, AppConfigKeys.LogFilepath, out logFilepath);
		}

		public static string GetLogFileTypesOrDefault(this AppConfig config, string defaultValue)
		{
			return GetExpandedValueOrDefault(config, AppConfigKeys.LogFileTypes, defaultValue);
		}

		public static bool TryGetLogFileTypes(this AppConfig config, out string logFileTypes)
		{
			return TryGetExpandedValue(config, AppConfigKeys.LogFileTypes, out logFileTypes);
		}

		public static string GetMessageHandlerSourceOrDefault(this AppConfig config, string defaultValue)
		{
			return GetExpandedValueOrDefault(config, AppConfigKeys.MessageHandlerSource, defaultValue);
		}

		public static bool TryGetMessageHandlerSource(this AppConfig config, out string messageHandlerSource)
		{
			return TryGetExpandedValue(config, AppConfigKeys.MessageHandlerSource, out messageHandlerSource);
		}

		/// <summary>
		/// The null check is needed because Environment.ExpandEnvironmentVariables throws on null.
		/// Names with no matching variable are left as written.
		/// </summary>
		private static string ExpandEnvironmentVariables(this string value)
		{
			if (value == null)
				return null;

			return Environment.ExpandEnvironmentVariables(value);
		}
	}
}
