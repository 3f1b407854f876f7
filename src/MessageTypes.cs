/*
 * Short string codes for the two message kinds, remote call and system call.
 */
namespace WELTERIA.Core
{
	public static class MessageTypes
	{
		public const string RemoteCall = "RPC";
		public const string SystemCall = "SYS";
	}
}
