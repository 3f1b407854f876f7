/*
 * A read-only JSON array over a list that is copied when the array is built. The indexer throws
 * for an index outside the list, while TryGetValue and GetValueOrDefault report the miss instead.
 * An item holding the JSON null is found and returned as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Items may be null, the JSON null.
    /// </summary>
    public class JsonArray : IJsonValue, IEnumerable<IJsonValue>
    {
        private readonly List<IJsonValue> _items;

        public JsonValueType ValueType => JsonValueType.Array;

        public int Length => _items.Count;

        public IJsonValue this[int index] => _items[index];

        public JsonArray(IEnumerable<IJsonValue> items)
        {
            // Copying the given items means later changes to the source sequence do not reach the
            // array.
            _items = new List<IJsonValue>(items);
        }

        /// <summary>
        /// False for an index outside the array.
        /// </summary>
        public bool TryGetValue(int index, out IJsonValue value)
        {
            if (index >= 0 && index < _items.Count)
            {
                value = _items[index];
                return true;
            }

            value = null;
            return false;
        }

        public IJsonValue GetValueOrDefault(int index, Func<int, IJsonValue> defaultValueFactory)
        {
            // The factory receives the missing index, e.g. 3 for a two-item array; an item holding
            // null is returned without calling it.
            return TryGetValue(index, out var value) ? value : defaultValueFactory(index);
        }

        public IEnumerator<IJsonValue> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
