using System;
using System.Collections.Generic;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Fields keep the order they were given in, and names match exactly. A name given twice keeps
    /// its first position and its last value. A field may hold null, the JSON null.
    /// </summary>
    public class JsonObject : IJsonValue
    {
        private readonly List<string> _fieldNames = new List<string>();
        private readonly Dictionary<string, IJsonValue> _fields = new Dictionary<string, IJsonValue>(StringComparer.Ordinal);

        public JsonValueType ValueType => JsonValueType.Object;

        public IEnumerable<string> FieldNames => _fieldNames;

        /// <summary>
        /// A missing field reads as null.
        /// </summary>
        public IJsonValue this[string fieldName] => GetValueOrDefault(fieldName);

        public JsonObject(IEnumerable<KeyValuePair<string, IJsonValue>> fields)
        {
            foreach (var field in fields)
            {
                if (!_fields.ContainsKey(field.Key))
                    _fieldNames.Add(field.Key);

                _fields[field.Key] = field.Value;
            }
        }

        public bool TryGetValue(string fieldName, out IJsonValue value)
        {
            return _fields.TryGetValue(fieldName, out value);
        }

        public IJsonValue GetValueOrDefault(string fieldName)
        {
            return _fields.TryGetValue(fieldName, out var value) ? value : null;
        }

        /// <summary>
        /// The factory runs only for a missing field; a field holding null gives null.
        /// </summary>
        public IJsonValue GetValueOrDefault(string fieldName, Func<string, IJsonValue> defaultValueFactory)
        {
            return _fields.TryGetValue(fieldName, out var value) ? value : defaultValueFactory(fieldName);
        }
    }
}
