/*
 * String constants for the reasons a message response can fail.
 */
namespace WELTERIA.Core
{
	public static class MessageResponseFailReasons
	{
		public const string Offline = "Offline";
		public const string Error = "Error";
		public const string HttpError = "HttpError";
		public const string Exception = "Exception";
	}
}
