/*
 * Names the system call types; only the one that requests the app context is defined.
 */
namespace WELTERIA.Core
{
	public static class SystemCallTypes
	{
		public const string GetAppContext = "GetAppContext";
	}
}
