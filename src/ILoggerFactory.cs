/*
 * Identified by Id, this factory builds an ILogger from a configuration string.
 */
namespace WELTERIA.Core
{
	public interface ILoggerFactory
	{
		string Id { get; }
		ILogger Create(string configString);
	}
}
