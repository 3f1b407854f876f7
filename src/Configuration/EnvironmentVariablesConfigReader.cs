/*
 * Yields each environment variable of the process as a trimmed pair, reading them again each time
 * the sequence is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WELTERIA.Core.Configuration
{
	public class EnvironmentVariablesConfigReader
	{
		public IEnumerable<KeyValuePair<string, string>> Read()
		{
			var dict = Environment.GetEnvironmentVariables();
			foreach (var key in dict.Keys)
				yield return new KeyValuePair<string, string>(key.ToString().Trim(), dict[key].ToString().Trim());
		}
	}
}
