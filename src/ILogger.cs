/*
 * Disposable sink, accepted by ILog.AddLogger, that writes messages with tags at four levels.
 */
using System;

namespace WELTERIA.Core
{
	public interface ILogger : IDisposable
	{
		void WriteDebug(string message, params string[] tags);
		void WriteInfo(string message, params string[] tags);
		void WriteWarning(string message, params string[] tags);
		void WriteError(string message, params string[] tags);
	}
}
