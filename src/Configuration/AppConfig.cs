/*
 * Read-only string map of configuration whose key comparison, ordinal or ordinal ignoring case, is
 * fixed when the instance is made. Pairs are loaded through the public constructor or an IBuilder.
 * MergeWith and Build each give a new instance over a copied dictionary, so an existing AppConfig
 * never changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WELTERIA.Core.Configuration
{
	public class AppConfig : IReadOnlyDictionary<string, string>
	{
		private readonly Dictionary<string, string> _config;
		private readonly bool _caseSensitiveKey;

		/// <summary>
		/// Unlike Dictionary, a missing key gives null instead of throwing, and a stored null value
		/// also gives null.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if (!_config.TryGetValue(key, out var value))
					return null;

				return value;
			}
		}

		public IEnumerable<string> Keys => _config.Keys;
		public IEnumerable<string> Values => _config.Values;
		public int Count => _config.Count;

		/// <summary>
		/// Takes the dictionary as given without copying it, and both callers pass a fresh copy.
		/// </summary>
		private AppConfig(bool caseSensitiveKey, Dictionary<string, string> config)
		{
			_caseSensitiveKey = caseSensitiveKey;
			_config = config;
		}

		public AppConfig(bool caseSensitiveKey, IEnumerable<KeyValuePair<string, string>> configValues)
		{
			_caseSensitiveKey = caseSensitiveKey;
			// Later pairs overwrite earlier ones: ignoring case, (Path, a) then (PATH, b) leave
			// one entry keyed Path with value b.
			_config = new Dictionary<string, string>(_caseSensitiveKey ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			foreach (var kv in configValues)
				_config[kv.Key] = kv.Value;
		}

		/// <summary>
		/// Set and MergeWith return the same builder for chaining and overwrite keys already set.
		/// </summary>
		public interface IBuilder
		{
			IBuilder MergeWith(IEnumerable<KeyValuePair<string, string>> configValues);
			IBuilder Set(string key, string value);
			AppConfig Build();
		}

		/// <summary>
		/// Accumulates pairs in one dictionary; Build hands a copy of it to the result, so calling
		/// MergeWith or Set after Build leaves the built config as it is.
		/// </summary>
		private class AppConfigBuilder : IBuilder
		{
			private readonly bool _caseSensitiveKey;
			private Dictionary<string, string> _config;

			public AppConfigBuilder(bool caseSensitiveKey)
			{
				_caseSensitiveKey = caseSensitiveKey;
				_config = new Dictionary<string, string>(_caseSensitiveKey ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			}

			public IBuilder MergeWith(IEnumerable<KeyValuePair<string, string>> configValues)
			{
				foreach (var kv in configValues)
					_config[kv.Key] = kv.Value;

				return this;
			}

			public IBuilder Set(string key, string value)
			{
				_config[key] = value;
				return this;
			}

			public AppConfig Build()
			{
				// The copy keeps the builder's comparer, so the case handling carries over.
				return new AppConfig(_caseSensitiveKey, new Dictionary<string, string>(_config, _config.Comparer));
			}
		}

		public static IBuilder CreateBuilder(bool caseSensitiveKey)
		{
			return new AppConfigBuilder(caseSensitiveKey);
		}

		public bool ContainsKey(string key)
		{
			return _config.ContainsKey(key);
		}

		public bool TryGetValue(string key, out string value)
		{
			return _config.TryGetValue(key, out value);
		}

		/// <summary>
		/// The new instance gets a copy of this instance's dictionary, so this config stays as it is.
		/// </summary>
		public AppConfig MergeWith(IEnumerable<KeyValuePair<string, string>> configValues)
		{
			// Incoming pairs override existing keys under this instance's comparer.
			var newConfig = new AppConfig(_caseSensitiveKey, new Dictionary<string, string>(_config, _config.Comparer));

			foreach (var kv in configValues)
				newConfig._config[kv.Key] = kv.Value;

			return newConfig;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return _config.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _config.GetEnumerator();
		}
	}
}
