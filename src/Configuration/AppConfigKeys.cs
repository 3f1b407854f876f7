/*
 * Key names for the AppConfigExtension getters, matched under whatever case rule the AppConfig was
 * built with.
 */
namespace WELTERIA.Core.Configuration
{
	public static class AppConfigKeys
	{
		public const string DefaultBasePath = "WELTERIA.DefaultBasePath";
		public const string LogFilepath = "WELTERIA.LogFilepath";
		public const string LogFileTypes = "WELTERIA.LogFileTypes";
		public const string MessageHandlerSource = "WELTERIA.MessageHandlerSource";
	}
}
