/*
 * Hierarchical logging contract: a log knows its root and parent and can spawn sub-logs by name or
 * type parameter. It takes ILogger sinks and writes at four levels, each with tags.
 */
namespace WELTERIA.Core
{
	public interface ILog
	{
		ILog Root { get; }
		ILog Parent { get; }
		void AddLogger(ILogger logger);
		ILog CreateSubLog(string name);
		ILog CreateSubLog<T>();
		void Debug(string message, params string[] tags);
		void Info(string message, params string[] tags);
		void Warning(string message, params string[] tags);
		void Error(string message, params string[] tags);
	}
}
