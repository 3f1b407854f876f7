/*
 * String constants used as message header keys, including keys for a failed response's reason,
 * message, exception type and HTTP status code.
 */
namespace WELTERIA.Core
{
	public static class MessageHeaderKeys
	{
		public const string Type = "Type";
		public const string AppId = "AppId";
		public const string AppContext = "AppContext";
		public const string UserInfo = "UserInfo";
		public const string Attachments = "Attachments";
		public const string Method = "Method";
		public const string BearerToken = "BearerToken";
		public const string FailReason = "FailReason";
		public const string FailMessage = "FailMessage";
		public const string ExceptionType = "ExceptionType";
		public const string HttpStatusCode = "HttpStatusCode";
	}
}
