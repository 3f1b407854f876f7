/*
 * Parses key=value program arguments into trimmed pairs.
 */
using System.Collections.Generic;

namespace WELTERIA.Core.Configuration
{
	public class ProgramArgumentsConfigReader
	{
		private readonly string[] _args;

		public ProgramArgumentsConfigReader(string[] args)
		{
			_args = args;
		}

		public IEnumerable<KeyValuePair<string, string>> Read()
		{
			foreach (var arg in _args)
			{
				var i = arg.IndexOf('=');
				// Splits at the first '=', so "a = b=c" gives (a, b=c). Arguments without '=' or
				// starting with it are skipped.
				if (i > 0)
					yield return new KeyValuePair<string, string>(arg.Substring(0, i).Trim(), arg.Substring(i + 1).Trim());
			}
		}
	}
}
