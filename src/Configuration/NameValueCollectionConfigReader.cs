/*
 * Turns a NameValueCollection into trimmed pairs, read again on each enumeration.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WELTERIA.Core.Configuration
{
	public class NameValueCollectionConfigReader
	{
		private readonly NameValueCollection _collection;

		public NameValueCollectionConfigReader(NameValueCollection collection)
		{
			_collection = collection;
		}

		public IEnumerable<KeyValuePair<string, string>> Read()
		{
			// A key added several times yields one pair whose value is all its values joined by
			// commas.
			foreach (var key in _collection.AllKeys)
				yield return new KeyValuePair<string, string>(key.Trim(), _collection[key].Trim());
		}
	}
}
